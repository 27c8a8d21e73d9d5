/*
 * Keeps one lazily created accumulator per power or power-factor quantity and hooks each into the
 * collection's two shared delegate lists. Each Initiate method builds its accumulator and
 * registers two handlers only on the first call, but adds the requested quantity on every call. It
 * must run before its SummUp or UpdateNumOfCycles partner is invoked, because those read the field
 * with no null check. Each SummUp handler accepts either an ICyclePower, which gives one value per
 * cycle, or a SignalHalfCyclePowerTriple, which gives an array fed element by element so that only
 * the last call may close the summary. A cycle of any other type adds nothing.
 */
using System;
using System.Runtime.Remoting;

using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CalculatedData;


namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {     
        /// <summary>
        /// Creates the active power harmonics accumulator on the first call and attaches the
        /// requested quantity on every call. All later calls share that one BaseCalculatedData, so
        /// NumberOfCycles and AvgType take effect only on the first call; later values for them are
        /// not used anywhere in this method.
        /// </summary>
        public void InitiateActivePowerHarmonicsCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            // The null check makes creation and registration happen once. Each handler therefore
            // sits in the shared lists exactly once, however many quantities are added; without
            // the check, every call would append another copy of both handlers.
            if (_activePowerHarmonicsCalculationTriple == null)
            {
                _activePowerHarmonicsCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                // Appending puts this handler after every accumulator initialized before it, so
                // its position in _summUpParameterList follows the order of first initialization.
                delegate_SummUpParameters ActivePowerHarmonicsTripleSummUpMethod = new delegate_SummUpParameters(ActivePowerHarmonicsTripleSummUp);
                _summUpParameterList.Add(ActivePowerHarmonicsTripleSummUpMethod);
                // Registering the cycle-count handler at the same point keeps the two lists in
                // step: every accumulator that gets a summ-up handler also gets an update handler.
                delegate_UpdateNumOfCycles ActivePowerHarmonicsTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ActivePowerHarmonicsTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ActivePowerHarmonicsTripleUpdateNumOfCyclesMethod);
            }
            // This line sits outside the null check, so it also runs on the first call, after the
            // accumulator exists. A QuantityEnum passed twice is handed to AddQuantity twice, and
            // AddQuantity decides what a repeat means.
            _activePowerHarmonicsCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Pushes one cycle's active power harmonics reading into the accumulator. duration is
        /// passed unchanged to every SummUp call it makes, including both calls in the
        /// equal-signals case.
        /// </summary>
        public void ActivePowerHarmonicsTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            // The as-cast gives null instead of throwing for other cycle types. That lets the
            // method fall through to the half-cycle check and, if that also fails, return without
            // summing.
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                // A whole-cycle source gives a single value, so this one call carries
                // doCloseSummary directly.
                _activePowerHarmonicsCalculationTriple.SummUp(cyclePower.ActivePowerHarmonicsValue, duration, doCloseSummary,0);
            }
            else
            {
                // Tried only when the cycle is not an ICyclePower. A cycle matching neither type
                // leaves the accumulator untouched.
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {

                    double[] value = cycleHalfPowerTriple.ActivePowerHarmonicsValue;
                    // With IsEqualSignals set, only the first element is used, and it is summed
                    // twice: the first call keeps the summary open and only the second may close
                    // it. Example: value {5.0, 7.0} with IsEqualSignals true sums 5.0 twice and
                    // never sums 7.0.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _activePowerHarmonicsCalculationTriple.SummUp(value[0], duration, false,0);
                        _activePowerHarmonicsCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Every element except the last is summed with the close flag false, so a
                        // summary can never close partway through one cycle's array. Example:
                        // value {1, 2, 3} with doCloseSummary true gives SummUp(1, false),
                        // SummUp(2, false), SummUp(3, true).
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _activePowerHarmonicsCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        // Only the last element carries doCloseSummary. The array needs at least
                        // one element: with Length 0 the loop does not run, and value[-1] throws
                        // IndexOutOfRangeException.
                        _activePowerHarmonicsCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards a new cycle count to the accumulator. It throws NullReferenceException if
        /// called before InitiateActivePowerHarmonicsCalculatedDataTriple has created the field;
        /// called through _updateNumOfCyclesList, that field always already exists.
        /// </summary>
        public void ActivePowerHarmonicsTripleUpdateNumOfCycles(int numOfCycles)
        {
            _activePowerHarmonicsCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Sets up active power fundamental with the same pattern: one BaseCalculatedData and one
        /// handler pair on the first call, then a quantity added on every call.
        /// </summary>
        public void InitiateActivePowerFundamentalCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            // As above, this guard keeps the fundamental handlers from being appended more than
            // once.
            if (_activePowerFundamentalCalculationTriple == null)
            {
                // Cycle count and averaging type are fixed here from the first call's arguments.
                _activePowerFundamentalCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters ActivePowerFundamentalTripleSummUpMethod = new delegate_SummUpParameters(ActivePowerFundamentalTripleSummUp);
                _summUpParameterList.Add(ActivePowerFundamentalTripleSummUpMethod);
                delegate_UpdateNumOfCycles ActivePowerFundamentalTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ActivePowerFundamentalTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ActivePowerFundamentalTripleUpdateNumOfCyclesMethod);
            }
            // Runs on every call, so several QuantityEnum values collect on the one fundamental
            // accumulator.
            _activePowerFundamentalCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Reads ActivePowerFundamentalValue from whichever cycle type matches and sums it with the
        /// same closing rule as the harmonics handler: only the final SummUp of a call may pass
        /// doCloseSummary.
        /// </summary>
        public void ActivePowerFundamentalTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            // A failed cast gives null here, which moves the method on to the half-cycle type
            // instead of raising an exception.
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                _activePowerFundamentalCalculationTriple.SummUp(cyclePower.ActivePowerFundamentalValue, duration, doCloseSummary,0);
            }
            else
            {
                // Reached only for non-ICyclePower cycles; a second failed cast ends the method
                // with nothing summed.
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.ActivePowerFundamentalValue;
                    // The equal-signals case sums value[0] twice, so the accumulator receives two
                    // entries for this cycle, just as it would for a two-element array.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _activePowerFundamentalCalculationTriple.SummUp(value[0], duration, false,0);
                        _activePowerFundamentalCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // For an unequal array of length n, n-1 calls pass false and the final one
                        // passes doCloseSummary. A one-element array skips the loop entirely.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _activePowerFundamentalCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _activePowerFundamentalCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Needs _activePowerFundamentalCalculationTriple to exist; its Initiate method is what
        /// registers this handler.
        /// </summary>
        public void ActivePowerFundamentalTripleUpdateNumOfCycles(int numOfCycles)
        {
            _activePowerFundamentalCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Reactive power setup. It creates the accumulator and handler pair once and adds the
        /// quantity on every call.
        /// </summary>
        public void InitiateReactivePowerCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            // Without this guard, every extra quantity would register another
            // ReactivePowerTripleSummUp, and each cycle would be offered to the accumulator once
            // per copy.
            if (_reactivePowerCalculationTriple == null)
            {
                _reactivePowerCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters ReactivePowerTripleSummUpMethod = new delegate_SummUpParameters(ReactivePowerTripleSummUp);
                _summUpParameterList.Add(ReactivePowerTripleSummUpMethod);
                delegate_UpdateNumOfCycles ReactivePowerTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ReactivePowerTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ReactivePowerTripleUpdateNumOfCyclesMethod);
            }
            // The quantity is added even when the accumulator already existed, which is how one
            // accumulator comes to serve several QuantityEnum values.
            _reactivePowerCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Sums ReactivePowerValue. An ICyclePower gives one reading per cycle; a
        /// SignalHalfCyclePowerTriple gives an array whose readings are summed in index order.
        /// </summary>
        public void ReactivePowerTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                // Single reading: it may close the summary at once if doCloseSummary is true.
                _reactivePowerCalculationTriple.SummUp(cyclePower.ReactivePowerValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.ReactivePowerValue;
                    // IsEqualSignals selects the duplicate-first-element path. The rest of the
                    // array is not read on that path.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _reactivePowerCalculationTriple.SummUp(value[0], duration, false,0);
                        _reactivePowerCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // value.Length - 1 as the loop bound keeps the last element out of the
                        // loop so it can carry the close flag.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _reactivePowerCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        // An empty array throws here, because the index becomes -1.
                        _reactivePowerCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// A plain forward; it relies on the same initialization order as the other update
        /// handlers.
        /// </summary>
        public void ReactivePowerTripleUpdateNumOfCycles(int numOfCycles)
        {
            _reactivePowerCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Reactive power harmonics setup, again a single BaseCalculatedData whose NumberOfCycles
        /// and AvgType come from the first call.
        /// </summary>
        public void InitiateReactivePowerHarmonicsCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            // The handlers are created inside the guard, so repeated calls only add quantities.
            if (_reactivePowerHarmonicsCalculationTriple == null)
            {
                _reactivePowerHarmonicsCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters ReactivePowerHarmonicsTripleSummUpMethod = new delegate_SummUpParameters(ReactivePowerHarmonicsTripleSummUp);
                _summUpParameterList.Add(ReactivePowerHarmonicsTripleSummUpMethod);
                delegate_UpdateNumOfCycles ReactivePowerHarmonicsTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ReactivePowerHarmonicsTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ReactivePowerHarmonicsTripleUpdateNumOfCyclesMethod);
            }
            // Each call, including repeats of the same QuantityEnum, reaches AddQuantity.
            _reactivePowerHarmonicsCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Feeds ReactivePowerHarmonicsValue. A cycle of neither accepted type produces no SummUp
        /// call, so the accumulator sees no entry at all for that cycle.
        /// </summary>
        public void ReactivePowerHarmonicsTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                // Whole-cycle path: one value, one call, closing flag passed through.
                _reactivePowerHarmonicsCalculationTriple.SummUp(cyclePower.ReactivePowerHarmonicsValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.ReactivePowerHarmonicsValue;
                    // Example: a three-element array with IsEqualSignals true still gives exactly
                    // two SummUp calls, both with value[0].
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _reactivePowerHarmonicsCalculationTriple.SummUp(value[0], duration, false,0);
                        _reactivePowerHarmonicsCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Example: a two-element array {a, b} with doCloseSummary false gives
                        // SummUp(a, false) and then SummUp(b, false), so the summary stays open
                        // after this cycle.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _reactivePowerHarmonicsCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _reactivePowerHarmonicsCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Null-dereferences if called before the harmonics accumulator exists.
        /// </summary>
        public void ReactivePowerHarmonicsTripleUpdateNumOfCycles(int numOfCycles)
        {
            _reactivePowerHarmonicsCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Reactive power fundamental setup, following the same create-once, add-always pattern.
        /// </summary>
        public void InitiateReactivePowerFundamentalCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_reactivePowerFundamentalCalculationTriple == null)
            {
                _reactivePowerFundamentalCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters ReactivePowerFundamentalTripleSummUpMethod = new delegate_SummUpParameters(ReactivePowerFundamentalTripleSummUp);
                _summUpParameterList.Add(ReactivePowerFundamentalTripleSummUpMethod);
                // The update handler bound here is
                // ReactivePowerFundamentalsTripleUpdateNumOfCycles, spelled with Fundamentals; a
                // rename must change both this line and the method.
                delegate_UpdateNumOfCycles ReactivePowerFundamentalsTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ReactivePowerFundamentalsTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ReactivePowerFundamentalsTripleUpdateNumOfCyclesMethod);
            }
            // Adds the quantity whether or not the accumulator was just created.
            _reactivePowerFundamentalCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Reads ReactivePowerFundamentalValue, preferring the ICyclePower interface and falling
        /// back to the half-cycle type.
        /// </summary>
        public void ReactivePowerFundamentalTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                _reactivePowerFundamentalCalculationTriple.SummUp(cyclePower.ReactivePowerFundamentalValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.ReactivePowerFundamentalValue;
                    // Equal signals: value[0] is summed twice, and only the second call may close.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _reactivePowerFundamentalCalculationTriple.SummUp(value[0], duration, false,0);
                        _reactivePowerFundamentalCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Unequal signals: the elements are summed in order, with the close flag
                        // held back until the last one.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _reactivePowerFundamentalCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _reactivePowerFundamentalCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the cycle count to the reactive power fundamental accumulator; it needs that
        /// accumulator to have been created first.
        /// </summary>
        public void ReactivePowerFundamentalsTripleUpdateNumOfCycles(int numOfCycles)
        {
            _reactivePowerFundamentalCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Apparent power setup. The first call fixes cycle count and averaging type; every call
        /// adds a quantity.
        /// </summary>
        public void InitiateApparentPowerCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            // One-time block: the accumulator plus both delegate registrations.
            if (_apparentPowerCalculationTriple == null)
            {
                _apparentPowerCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters ApparentPowerTripleSummUpMethod = new delegate_SummUpParameters(ApparentPowerTripleSummUp);
                _summUpParameterList.Add(ApparentPowerTripleSummUpMethod);
                delegate_UpdateNumOfCycles ApparentPowerTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ApparentPowerTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ApparentPowerTripleUpdateNumOfCyclesMethod);
            }
            // Quantities accumulate on the shared instance across calls.
            _apparentPowerCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Sums ApparentPowerValue under the same rule: intermediate values never close the
        /// summary, and the last SummUp of the call passes doCloseSummary.
        /// </summary>
        public void ApparentPowerTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                // Whole-cycle path: a single call.
                _apparentPowerCalculationTriple.SummUp(cyclePower.ApparentPowerValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.ApparentPowerValue;
                    // IsEqualSignals decides between the two-call duplicate path and the
                    // per-element path.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _apparentPowerCalculationTriple.SummUp(value[0], duration, false,0);
                        _apparentPowerCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Example: value {10, 20} with doCloseSummary true gives SummUp(10,
                        // false), then SummUp(20, true).
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _apparentPowerCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _apparentPowerCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Requires InitiateApparentPowerCalculatedDataTriple to have run.
        /// </summary>
        public void ApparentPowerTripleUpdateNumOfCycles(int numOfCycles)
        {
            _apparentPowerCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Apparent power harmonics setup, with the same lazy creation and one-time handler
        /// registration.
        /// </summary>
        public void InitiateApparentPowerHarmonicsCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_apparentPowerHarmonicsCalculationTriple == null)
            {
                _apparentPowerHarmonicsCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters ApparentPowerHarmonicsTripleSummUpMethod = new delegate_SummUpParameters(ApparentPowerHarmonicsTripleSummUp);
                _summUpParameterList.Add(ApparentPowerHarmonicsTripleSummUpMethod);
                delegate_UpdateNumOfCycles ApparentPowerHarmonicsTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ApparentPowerHarmonicsTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ApparentPowerHarmonicsTripleUpdateNumOfCyclesMethod);
            }
            // AddQuantity runs on each call, so the accumulator keeps every quantity requested.
            _apparentPowerHarmonicsCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Feeds ApparentPowerHarmonicsValue. A null or unrelated cycle makes both casts null, and
        /// the method returns without summing.
        /// </summary>
        public void ApparentPowerHarmonicsTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                _apparentPowerHarmonicsCalculationTriple.SummUp(cyclePower.ApparentPowerHarmonicsValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.ApparentPowerHarmonicsValue;
                    // Duplicate path: value[0] is summed twice, and the first call never closes.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _apparentPowerHarmonicsCalculationTriple.SummUp(value[0], duration, false,0);
                        _apparentPowerHarmonicsCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Every element but the last is summed with false; the final element
                        // carries the caller's close flag.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _apparentPowerHarmonicsCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _apparentPowerHarmonicsCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Throws NullReferenceException if the accumulator has not been created.
        /// </summary>
        public void ApparentPowerHarmonicsTripleUpdateNumOfCycles(int numOfCycles)
        {
            _apparentPowerHarmonicsCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Apparent power fundamental setup; NumberOfCycles and AvgType from later calls are not
        /// applied.
        /// </summary>
        public void InitiateApparentPowerFundamentalCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_apparentPowerFundamentalCalculationTriple == null)
            {
                _apparentPowerFundamentalCalculationTriple = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters ApparentPowerFundamentalTripleSummUpMethod = new delegate_SummUpParameters(ApparentPowerFundamentalTripleSummUp);
                _summUpParameterList.Add(ApparentPowerFundamentalTripleSummUpMethod);
                delegate_UpdateNumOfCycles ApparentPowerFundamentalTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(ApparentPowerFundamentalTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(ApparentPowerFundamentalTripleUpdateNumOfCyclesMethod);
            }
            // Adds this call's quantity to the shared fundamental accumulator.
            _apparentPowerFundamentalCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Reads ApparentPowerFundamentalValue and passes duration unchanged into every SummUp
        /// call.
        /// </summary>
        public void ApparentPowerFundamentalTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                _apparentPowerFundamentalCalculationTriple.SummUp(cyclePower.ApparentPowerFundamentalValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.ApparentPowerFundamentalValue;
                    // With IsEqualSignals true, one element counts twice; with it false, each
                    // element counts once.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _apparentPowerFundamentalCalculationTriple.SummUp(value[0], duration, false,0);
                        _apparentPowerFundamentalCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // A single-element array skips this loop, and its only value is summed
                        // with doCloseSummary below.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _apparentPowerFundamentalCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _apparentPowerFundamentalCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the cycle count; it depends on the Initiate method having run.
        /// </summary>
        public void ApparentPowerFundamentalTripleUpdateNumOfCycles(int numOfCycles)
        {
            _apparentPowerFundamentalCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Power factor setup builds a CalculatedDataPowerFactor, constructed with false as its
        /// third argument, rather than a BaseCalculatedData. SummUp and UpdateNumOfCycles below
        /// therefore act on that object.
        /// </summary>
        public void InitiatePowerFactorCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            // Created and registered once; later calls only add quantities.
            if (_powerFactorCalculationTriple == null)
            {
                _powerFactorCalculationTriple = new CalculatedDataPowerFactor(numberOfCycles, avgType, false);
                delegate_SummUpParameters PowerFactorTripleSummUpMethod = new delegate_SummUpParameters(PowerFactorTripleSummUp);
                _summUpParameterList.Add(PowerFactorTripleSummUpMethod);
                delegate_UpdateNumOfCycles PowerFactorTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(PowerFactorTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(PowerFactorTripleUpdateNumOfCyclesMethod);
            }
            // Adds the quantity on every call, as in the BaseCalculatedData setups.
            _powerFactorCalculationTriple.AddQuantity(quantity);
        }
        /// <summary>
        /// Sums PowerFactorValue with the same split between single-value and array sources.
        /// </summary>
        public void PowerFactorTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                // One value per whole cycle, with doCloseSummary passed straight through.
                _powerFactorCalculationTriple.SummUp(cyclePower.PowerFactorValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.PowerFactorValue;
                    // Equal signals: value[0] twice, with the second call the only one that may
                    // close.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _powerFactorCalculationTriple.SummUp(value[0], duration, false,0);
                        _powerFactorCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Per-element path. It needs a non-empty array, because the last index is
                        // read unconditionally after the loop.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _powerFactorCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _powerFactorCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards to the power factor accumulator; it fails with NullReferenceException if that
        /// has not been created.
        /// </summary>
        public void PowerFactorTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Creates a separate CalculatedDataPowerFactor in _powerFactorTrueCalculationTriple with
        /// its own pair of registered handlers.
        /// </summary>
        public void InitiatePowerFactorTrueCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_powerFactorTrueCalculationTriple == null)
            {
                _powerFactorTrueCalculationTriple = new CalculatedDataPowerFactor(numberOfCycles, avgType, false);
                delegate_SummUpParameters PowerFactorTrueTripleSummUpMethod = new delegate_SummUpParameters(PowerFactorTrueTripleSummUp);
                _summUpParameterList.Add(PowerFactorTrueTripleSummUpMethod);
                delegate_UpdateNumOfCycles PowerFactorTrueTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(PowerFactorTrueTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(PowerFactorTrueTripleUpdateNumOfCyclesMethod);
            }
            // Runs on every call, so the accumulator collects each requested quantity.
            _powerFactorTrueCalculationTriple.AddQuantity(quantity);
        }
        /// <summary>
        /// Reads PowerFactorValue from either cycle type and sums it into
        /// _powerFactorTrueCalculationTriple, an instance separate from
        /// _powerFactorCalculationTriple. The two hold separate accumulations even when they
        /// receive the same readings.
        /// </summary>
        public void PowerFactorTrueTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                _powerFactorTrueCalculationTriple.SummUp(cyclePower.PowerFactorValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.PowerFactorValue;
                    // The duplicate-first-element rule applies here as in every other handler.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _powerFactorTrueCalculationTriple.SummUp(value[0], duration, false,0);
                        _powerFactorTrueCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Intermediate elements are summed with false; the last is summed with
                        // doCloseSummary.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _powerFactorTrueCalculationTriple.SummUp(value[i], duration, false,0);
                        }
                        _powerFactorTrueCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the cycle count; it requires InitiatePowerFactorTrueCalculatedDataTriple to
        /// have run first.
        /// </summary>
        public void PowerFactorTrueTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorTrueCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Power factor harmonics setup, again backed by CalculatedDataPowerFactor built with false
        /// as its third argument.
        /// </summary>
        public void InitiatePowerFactorHarmonicsCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorHarmonicsCalculationTriple == null)
            {
                _powerFactorHarmonicsCalculationTriple = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, false);
                delegate_SummUpParameters PowerFactorHarmonicsTripleSummUpMethod = new delegate_SummUpParameters(PowerFactorHarmonicsTripleSummUp);
                _summUpParameterList.Add(PowerFactorHarmonicsTripleSummUpMethod);
                delegate_UpdateNumOfCycles PowerFactorHarmonicsTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(PowerFactorHarmonicsTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(PowerFactorHarmonicsTripleUpdateNumOfCyclesMethod);
            }
            // Every call adds its quantity; the constructor arguments take effect only on the
            // first call.
            _powerFactorHarmonicsCalculationTriple.AddQuantity(Att);
        }
        /// <summary>
        /// Sums PowerFactorHarmonicsValue. An ICyclePower contributes one value; a
        /// SignalHalfCyclePowerTriple contributes one or more values, depending on IsEqualSignals
        /// and array length.
        /// </summary>
        public void PowerFactorHarmonicsTripleSummUp(ICycleSignal cycle, Double duration, bool doCloseSummary, int BinaryIndex)
        {
            FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower cyclePower = cycle as FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces.ICyclePower;
            if (cyclePower != null)
            {
                _powerFactorHarmonicsCalculationTriple.SummUp(cyclePower.PowerFactorHarmonicsValue, duration, doCloseSummary,0);
            }
            else
            {
                FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple cycleHalfPowerTriple = cycle as FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals.SignalHalfCyclePowerTriple;
                if (cycleHalfPowerTriple != null)
                {
                    double[] value = cycleHalfPowerTriple.PowerFactorHarmonicsValue;
                    // Example: IsEqualSignals true with value {0.9, 0.8} sums 0.9 twice.
                    if (cycleHalfPowerTriple.IsEqualSignals)
                    {
                        _powerFactorHarmonicsCalculationTriple.SummUp(value[0], duration, false, 0);
                        _powerFactorHarmonicsCalculationTriple.SummUp(value[0], duration, doCloseSummary,0);
                    }
                    else
                    {
                        // Example: value {0.9, 0.8, 0.7} with doCloseSummary true gives three
                        // calls, and only the one with 0.7 passes true.
                        for (int i = 0; i < value.Length - 1; i++)
                        {
                            _powerFactorHarmonicsCalculationTriple.SummUp(value[i], duration, false, 0);
                        }
                        _powerFactorHarmonicsCalculationTriple.SummUp(value[value.Length - 1], duration, doCloseSummary,0);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the cycle count; it needs the harmonics power factor accumulator to exist.
        /// </summary>
        public void PowerFactorHarmonicsTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorHarmonicsCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// Power factor fundamental setup. It creates the CalculatedDataPowerFactor once, registers
        /// PowerFactorFundamentalTripleSummUp and PowerFactorFundamentalTripleUpdateNumOfCycles
        /// into the shared lists on that first call, and adds the quantity on every call.
        /// </summary>
        public void InitiatePowerFactorFundamentalCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorFundamentalCalculationTriple == null)
            {
                // NumberOfCycles and AvgType are fixed here from the first call; the false third
                // argument matches the other power factor accumulators.
                _powerFactorFundamentalCalculationTriple = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, false);
                delegate_SummUpParameters PowerFactorFundamentalTripleSummUpMethod = new delegate_SummUpParameters(PowerFactorFundamentalTripleSummUp);
                _summUpParameterList.Add(PowerFactorFundamentalTripleSummUpMethod);
                delegate_UpdateNumOfCycles PowerFactorFundamentalTripleUpdateNumOfCyclesMethod = new delegate_UpdateNumOfCycles(PowerFactorFundamentalTripleUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(PowerFactorFundamentalTripleUpdateNumOfCyclesMethod);
            }
            // Adds the quantity after the null check, so it also runs on the call that created the
            // accumulator.
            _powerFactorFundamentalCalculationTriple.AddQuantity(Att);
        }
    }
}

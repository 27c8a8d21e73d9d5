/*
 * Feeds per-cycle power readings into running accumulators for several power factors (fundamental,
 * source, true source, harmonics) and for active, reactive and apparent energy. Each Initiate
 * method creates its accumulator on its first call. It also registers that accumulator's SummUp
 * and UpdateNumOfCycles handlers in the shared _summUpParameterList and _updateNumOfCyclesList. On
 * every call it adds the requested quantity to the accumulator. The handlers use the accumulator
 * field directly, so the matching Initiate method has to run before any registered handler is
 * invoked. Energy handlers split signed power into separate import and export accumulators by
 * replacing the opposite sign with a zero sample.
 */
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {
        #region CalculatedValues
        /// <summary>
        /// Pushes the fundamental power factor of one cycle into the triple accumulator. A plain
        /// ICyclePower gives one value. A SignalHalfCyclePowerTriple gives an array, which is fed
        /// as several samples that all carry the same duration. Only the last sample passed for the
        /// cycle carries the caller's doCloseSummary, so a summary can close only after the whole
        /// cycle has been added. A cycle of any other type adds nothing.
        /// </summary>
        public void PowerFactorFundamentalTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int BinaryIndex)
        {
            // The ICyclePower test comes first, so a cycle object that matches both types is
            // always summed as a single value.
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                // One sample per cycle, and doCloseSummary is passed straight through.
                _powerFactorFundamentalCalculationTriple.SummUp(cyclePower.PowerFactorFundamentalValue, duration, doCloseSummary);
            }
            else
            {
                SignalHalfCyclePowerTriple sphcpt = cycle as SignalHalfCyclePowerTriple;
                if (sphcpt != null)
                {
                    // The array holds one power factor per signal of the half-cycle triple. The
                    // branches below read it by index and never change it.
                    double[] values = sphcpt.PowerFactorFundamentalValue;
                    // When the triple reports equal signals, only the first element is used, and
                    // it is counted twice.
                    if (sphcpt.IsEqualSignals)
                    {
                        // This first copy is never allowed to close the summary. Closing here
                        // would finish the summary before the second copy is added.
                        _powerFactorFundamentalCalculationTriple.SummUp(values[0], duration, false);
                        // The second copy of values[0] carries the closing flag. For example,
                        // values[0] = 0.93 with doCloseSummary true adds 0.93 with false and then
                        // 0.93 with true.
                        _powerFactorFundamentalCalculationTriple.SummUp(values[0], duration, doCloseSummary);
                    }
                    else
                    {
                        // Every element except the last is added with the closing flag off. For an
                        // array {0.91, 0.87, 0.95}, 0.91 and 0.87 are added this way.
                        for (int i = 0; i < values.Length - 1; i++)
                        {
                            _powerFactorFundamentalCalculationTriple.SummUp(values[i], duration, false);
                        }

                        // The last element alone carries doCloseSummary. In the example above,
                        // 0.95 is the sample that may close the summary.
                        _powerFactorFundamentalCalculationTriple.SummUp(values[values.Length - 1], duration, doCloseSummary);
                    }

                }
            }
        }

        /// <summary>
        /// Passes a new cycle count to the fundamental power factor triple accumulator and adds no
        /// logic of its own.
        /// </summary>
        public void PowerFactorFundamentalTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorFundamentalCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Creates the source power factor triple accumulator only when the field is still null.
        /// Any later call keeps the same instance and only adds its quantity to it. Because of
        /// this, the two handlers are registered once, however many quantities share the
        /// accumulator, and each handler runs once per pass over the lists.
        /// </summary>
        public void InitiatePowerFactorSourceCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_powerFactorSourceCalculationTriple == null)
            {
                // The power factor accumulators are of type CalculatedDataPowerFactor and get true
                // as their third argument. The energy accumulators further down are of type
                // BaseCalculatedData.
                _powerFactorSourceCalculationTriple = new CalculatedDataPowerFactor(numberOfCycles, avgType, true);

                // Once this handler is in the shared list, it is called with each cycle that the
                // list is run for, alongside every other registered handler.
                delegate_SummUpParameters del1 = PowerFactorSourceTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = PowerFactorSourceTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            // This runs on every call, including the first one, so the quantity passed when the
            // accumulator is created is not lost.
            _powerFactorSourceCalculationTriple.AddQuantity(quantity);
        }

        /// <summary>
        /// Sums PowerFactorValue into the source triple accumulator. It dispatches on cycle type
        /// the same way as the fundamental handler above: one value for ICyclePower, an array for
        /// SignalHalfCyclePowerTriple, and nothing for any other type.
        /// </summary>
        public void PowerFactorSourceTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int BinaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                _powerFactorSourceCalculationTriple.SummUp(cyclePower.PowerFactorValue, duration, doCloseSummary);
            }
            else
            {
                SignalHalfCyclePowerTriple sphcpt = cycle as SignalHalfCyclePowerTriple;
                if (sphcpt != null)
                {
                    // The half-cycle array of PowerFactorValue is read here, and its elements are
                    // fed in array order.
                    double[] values = sphcpt.PowerFactorValue;
                    // With equal signals, element zero is counted twice so that it is added as two
                    // samples.
                    if (sphcpt.IsEqualSignals)
                    {
                        // This first duplicate is added without closing, so the summary stays open
                        // for the second one.
                        _powerFactorSourceCalculationTriple.SummUp(values[0], duration, false);
                        _powerFactorSourceCalculationTriple.SummUp(values[0], duration, doCloseSummary);
                    }
                    else
                    {
                        // Each element before the last is added with the closing flag off. The
                        // flag is held back for the final element.
                        for (int i = 0; i < values.Length - 1; i++)
                        {
                            _powerFactorSourceCalculationTriple.SummUp(values[i], duration, false);
                        }

                        // The final element receives doCloseSummary. That makes it the only sample
                        // of this cycle that can close the summary.
                        _powerFactorSourceCalculationTriple.SummUp(values[values.Length - 1], duration, doCloseSummary);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the cycle count to the source power factor triple accumulator.
        /// </summary>
        public void PowerFactorSourceTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorSourceCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Creates the true-source power factor triple accumulator on the first call and registers
        /// its two handlers once. Each call, including the first, adds the given quantity.
        /// </summary>
        public void InitiatePowerFactorTrueSourceCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_powerFactorTrueSourceCalculationTriple == null)
            {
                _powerFactorTrueSourceCalculationTriple = new CalculatedDataPowerFactor(numberOfCycles, avgType, true);

                delegate_SummUpParameters del1 = PowerFactorTrueSourceTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = PowerFactorTrueSourceTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }

            // The quantity is added outside the null check, so a repeated call adds its quantity
            // to the existing accumulator.
            _powerFactorTrueSourceCalculationTriple.AddQuantity(quantity);

        }

        /// <summary>
        /// Sums PowerFactorValue into the true-source triple accumulator. The single value comes
        /// from ICyclePower, or one sample per array element comes from a half-cycle triple. The
        /// closing flag is only applied to the last sample passed.
        /// </summary>
        public void PowerFactorTrueSourceTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int BinaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                _powerFactorTrueSourceCalculationTriple.SummUp(cyclePower.PowerFactorValue, duration, doCloseSummary);
            }
            else
            {
                SignalHalfCyclePowerTriple sphcpt = cycle as SignalHalfCyclePowerTriple;
                if (sphcpt != null)
                {
                    // The source handler reads this same PowerFactorValue property, taken from the
                    // same half-cycle object.
                    double[] values = sphcpt.PowerFactorValue;
                    if (sphcpt.IsEqualSignals)
                    {
                        // With equal signals, the first element is added twice, and this first
                        // copy never closes the summary.
                        _powerFactorTrueSourceCalculationTriple.SummUp(values[0], duration, false);
                        _powerFactorTrueSourceCalculationTriple.SummUp(values[0], duration, doCloseSummary);
                    }
                    else
                    {
                        // All elements but the last are added with false, which keeps the summary
                        // open until the whole array has been passed.
                        for (int i = 0; i < values.Length - 1; i++)
                        {
                            _powerFactorTrueSourceCalculationTriple.SummUp(values[i], duration, false);
                        }

                        // The last array element is where the caller's doCloseSummary takes
                        // effect.
                        _powerFactorTrueSourceCalculationTriple.SummUp(values[values.Length - 1], duration, doCloseSummary);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the updated cycle count through to the true-source power factor triple
        /// accumulator.
        /// </summary>
        public void PowerFactorTrueSourceTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorTrueSourceCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Sets up the harmonics power factor triple accumulator lazily, registers its handlers
        /// once, and adds Att as a quantity on every call.
        /// </summary>
        public void InitiatePowerFactorSourceHarmonicsCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorSourceHarmonicsCalculationTriple == null)
            {
                _powerFactorSourceHarmonicsCalculationTriple = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, true);

                delegate_SummUpParameters del1 = PowerFactorSourceHarmonicsTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = PowerFactorSourceHarmonicsTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _powerFactorSourceHarmonicsCalculationTriple.AddQuantity(Att);
        }

        /// <summary>
        /// Sums PowerFactorHarmonicsValue into the harmonics triple accumulator. It follows the
        /// same dispatch rules: the ICyclePower check comes first, a half-cycle triple is expanded
        /// into samples, and an unknown cycle type is ignored.
        /// </summary>
        public void PowerFactorSourceHarmonicsTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int BinaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                _powerFactorSourceHarmonicsCalculationTriple.SummUp(cyclePower.PowerFactorHarmonicsValue, duration, doCloseSummary);
            }
            else
            {
                SignalHalfCyclePowerTriple sphcpt = cycle as SignalHalfCyclePowerTriple;
                if (sphcpt != null)
                {
                    // The per-signal harmonics power factors of the half-cycle triple are read
                    // here.
                    double[] values = sphcpt.PowerFactorHarmonicsValue;
                    // With equal signals, values[0] stands for the cycle and is added twice. The
                    // closing flag is held until the second copy.
                    if (sphcpt.IsEqualSignals)
                    {
                        _powerFactorSourceHarmonicsCalculationTriple.SummUp(values[0], duration, false);
                        _powerFactorSourceHarmonicsCalculationTriple.SummUp(values[0], duration, doCloseSummary);
                    }
                    else
                    {
                        // The loop stops one element short of the end, so that the last element
                        // can be added separately with doCloseSummary.
                        for (int i = 0; i < values.Length - 1; i++)
                        {
                            _powerFactorSourceHarmonicsCalculationTriple.SummUp(values[i], duration, false);
                        }

                        _powerFactorSourceHarmonicsCalculationTriple.SummUp(values[values.Length - 1], duration, doCloseSummary);
                    }

                }
            }
        }

        /// <summary>
        /// Hands the new cycle count to the harmonics power factor triple accumulator.
        /// </summary>
        public void PowerFactorSourceHarmonicsTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorSourceHarmonicsCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Sets up the source fundamental power factor triple accumulator on the first call only,
        /// registers its handlers once, and adds Att on every call.
        /// </summary>
        public void InitiatePowerFactorSourceFundamentalCalculatedDataTriple(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorSourceFundamentalCalculationTriple == null)
            {
                _powerFactorSourceFundamentalCalculationTriple = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, true);

                delegate_SummUpParameters del1 = PowerFactorSourceFundamentalTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = PowerFactorSourceFundamentalTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _powerFactorSourceFundamentalCalculationTriple.AddQuantity(Att);
        }

        /// <summary>
        /// Sums PowerFactorFundamentalValue into the source fundamental triple accumulator. It
        /// reads the same property as PowerFactorFundamentalTripleSummUp at the top of this region,
        /// but writes into a different accumulator.
        /// </summary>
        public void PowerFactorSourceFundamentalTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int BinaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                _powerFactorSourceFundamentalCalculationTriple.SummUp(cyclePower.PowerFactorFundamentalValue, duration, doCloseSummary);
            }
            else
            {
                SignalHalfCyclePowerTriple sphcpt = cycle as SignalHalfCyclePowerTriple;
                if (sphcpt != null)
                {
                    // The fundamental power factor array of the half-cycle triple is read here,
                    // one element per signal.
                    double[] values = sphcpt.PowerFactorFundamentalValue;
                    // With equal signals, only values[0] is used, added once without closing and
                    // once with the caller's flag.
                    if (sphcpt.IsEqualSignals)
                    {
                        _powerFactorSourceFundamentalCalculationTriple.SummUp(values[0], duration, false);
                        _powerFactorSourceFundamentalCalculationTriple.SummUp(values[0], duration, doCloseSummary);
                    }
                    else
                    {
                        // Elements before the last are added with the closing flag off, in array
                        // order.
                        for (int i = 0; i < values.Length - 1; i++)
                        {
                            _powerFactorSourceFundamentalCalculationTriple.SummUp(values[i], duration, false);
                        }

                        // Only this final sample may close the summary.
                        _powerFactorSourceFundamentalCalculationTriple.SummUp(values[values.Length - 1], duration, doCloseSummary);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the cycle count to the source fundamental power factor triple accumulator.
        /// </summary>
        public void PowerFactorSourceFundamentalTripleUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorSourceFundamentalCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Creates the import active energy accumulator once and registers its handlers. Every call
        /// adds the given quantity. This accumulator is a BaseCalculatedData rather than a power
        /// factor accumulator.
        /// </summary>
        public void InitiateActiveEnergyInCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_activeEnergyInCalculation == null)
            {
                _activeEnergyInCalculation = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ActiveEnergyInSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ActiveEnergyInUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _activeEnergyInCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Records imported active power for one cycle: positive ActivePowerValue counts as import.
        /// Only ICyclePower cycles are handled, so a half-cycle triple or any other cycle type adds
        /// nothing here.
        /// </summary>
        public void ActiveEnergyInSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                // A value of exactly zero takes the else branch. The result is the same, a zero
                // sample.
                if (cyclePower.ActivePowerValue > 0)
                {
                    _activeEnergyInCalculation.SummUp(cyclePower.ActivePowerValue, duration, doCloseSummary);
                }
                else
                {
                    // A negative or zero cycle still adds a sample with its full duration, but
                    // with value 0. For example, -40 is added as 0, so this cycle counts toward
                    // the accumulator with no import.
                    _activeEnergyInCalculation.SummUp(0, duration, doCloseSummary);
                }
            }
        }

        /// <summary>
        /// Forwards the cycle count to the import active energy accumulator.
        /// </summary>
        public void ActiveEnergyInUpdateNumOfCycles(int numOfCycles)
        {
            _activeEnergyInCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Sets up the triple import active energy accumulator once and registers its handlers. The
        /// quantity is added on every call.
        /// </summary>
        public void InitiateActiveEnergyInCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_activeEnergyInCalculationTriple == null)
            {
                _activeEnergyInCalculationTriple = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ActiveEnergyInTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ActiveEnergyInTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _activeEnergyInCalculationTriple.AddQuantity(quantity);
        }

        /// <summary>
        /// Same import rule as ActiveEnergyInSummUp, applied to the triple accumulator: a positive
        /// value is summed as it is, otherwise 0 is summed, and only ICyclePower cycles are
        /// handled.
        /// </summary>
        public void ActiveEnergyInTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                // For example, 250 is summed as 250, while -250 is summed as 0 in this
                // accumulator.
                if (cyclePower.ActivePowerValue > 0)
                {
                    _activeEnergyInCalculationTriple.SummUp(cyclePower.ActivePowerValue, duration, doCloseSummary);
                }
                else
                {
                    _activeEnergyInCalculationTriple.SummUp(0, duration, doCloseSummary);
                }
            }
        }

        /// <summary>
        /// Passes the cycle count to the triple import active energy accumulator.
        /// </summary>
        public void ActiveEnergyInTripleUpdateNumOfCycles(int numOfCycles)
        {
            _activeEnergyInCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Creates the export active energy accumulator on the first call, registers its handlers
        /// once, and adds the quantity each time.
        /// </summary>
        public void InitiateActiveEnergyOutCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_activeEnergyOutCalculation == null)
            {
                _activeEnergyOutCalculation = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ActiveEnergyOutSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ActiveEnergyOutUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _activeEnergyOutCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Records exported active power. A negative ActivePowerValue is negated so that the
        /// accumulator only ever receives non-negative samples.
        /// </summary>
        public void ActiveEnergyOutSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                if (cyclePower.ActivePowerValue < 0)
                {
                    // Multiplying by -1 turns, for example, -120 into 120. The import handler
                    // would add 0 for that same cycle.
                    _activeEnergyOutCalculation.SummUp(cyclePower.ActivePowerValue * -1, duration, doCloseSummary);
                }
                else
                {
                    // Zero or positive power adds a zero sample with the cycle duration, rather
                    // than skipping the cycle.
                    _activeEnergyOutCalculation.SummUp(0, duration, doCloseSummary);
                }
            }
        }

        /// <summary>
        /// Forwards the cycle count to the export active energy accumulator.
        /// </summary>
        public void ActiveEnergyOutUpdateNumOfCycles(int numOfCycles)
        {
            _activeEnergyOutCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Lazily creates the triple export active energy accumulator, registers its two handlers
        /// once, and adds the quantity on every call.
        /// </summary>
        public void InitiateActiveEnergyOutCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_activeEnergyOutCalculationTriple == null)
            {
                _activeEnergyOutCalculationTriple = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ActiveEnergyOutTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ActiveEnergyOutTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _activeEnergyOutCalculationTriple.AddQuantity(quantity);
        }

        /// <summary>
        /// Export rule for the triple accumulator: negative active power is summed with its sign
        /// flipped, and anything else is summed as 0.
        /// </summary>
        public void ActiveEnergyOutTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                if (cyclePower.ActivePowerValue < 0)
                {
                    // For example, -75.5 becomes 75.5.
                    _activeEnergyOutCalculationTriple.SummUp(cyclePower.ActivePowerValue * -1, duration, doCloseSummary);
                }
                else
                {
                    _activeEnergyOutCalculationTriple.SummUp(0, duration, doCloseSummary);
                }
            }
        }

        /// <summary>
        /// Passes the cycle count to the triple export active energy accumulator.
        /// </summary>
        public void ActiveEnergyOutTripleUpdateNumOfCycles(int numOfCycles)
        {
            _activeEnergyOutCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Creates the import reactive energy accumulator once and registers its handlers. Each
        /// call adds one quantity.
        /// </summary>
        public void InitiateReactiveEnergyInCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_reactiveEnergyInCalculation == null)
            {
                _reactiveEnergyInCalculation = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ReactiveEnergyInSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ReactiveEnergyInUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _reactiveEnergyInCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Applies the import split to ReactivePowerValue: positive reactive power is summed as it
        /// is, and zero or negative reactive power is summed as 0.
        /// </summary>
        public void ReactiveEnergyInSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                if (cyclePower.ReactivePowerValue > 0)
                {
                    _reactiveEnergyInCalculation.SummUp(cyclePower.ReactivePowerValue, duration, doCloseSummary);
                }
                else
                {
                    // Adding a zero sample keeps every ICyclePower cycle represented, even one
                    // with no positive reactive power.
                    _reactiveEnergyInCalculation.SummUp(0, duration, doCloseSummary);
                }
            }
        }

        /// <summary>
        /// Forwards the cycle count to the import reactive energy accumulator.
        /// </summary>
        public void ReactiveEnergyInUpdateNumOfCycles(int numOfCycles)
        {
            _reactiveEnergyInCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Sets up the triple import reactive energy accumulator on the first call and registers
        /// its handlers once. The quantity is added every time.
        /// </summary>
        public void InitiateReactiveEnergyInCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_reactiveEnergyInCalculationTriple == null)
            {
                _reactiveEnergyInCalculationTriple = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ReactiveEnergyInTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ReactiveEnergyInTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }
            _reactiveEnergyInCalculationTriple.AddQuantity(quantity);
        }

        /// <summary>
        /// Triple version of the positive-reactive split: a value above 0 is summed, otherwise 0 is
        /// summed. Cycles that are not ICyclePower are ignored.
        /// </summary>
        public void ReactiveEnergyInTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                if (cyclePower.ReactivePowerValue > 0)
                {
                    _reactiveEnergyInCalculationTriple.SummUp(cyclePower.ReactivePowerValue, duration, doCloseSummary);
                }
                else
                {
                    _reactiveEnergyInCalculationTriple.SummUp(0, duration, doCloseSummary);
                }
            }
        }

        /// <summary>
        /// Forwards the cycle count to the triple import reactive energy accumulator.
        /// </summary>
        public void ReactiveEnergyInTripleUpdateNumOfCycles(int numOfCycles)
        {
            _reactiveEnergyInCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Creates the export reactive energy accumulator once, registers its handlers, and adds
        /// the quantity on every call.
        /// </summary>
        public void InitiateReactiveEnergyOutCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_reactiveEnergyOutCalculation == null)
            {
                _reactiveEnergyOutCalculation = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ReactiveEnergyOutSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ReactiveEnergyOutUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }

            _reactiveEnergyOutCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Sums the magnitude of negative reactive power and a zero sample otherwise. For example,
        /// -30 is added as 30, and 12 is added as 0.
        /// </summary>
        public void ReactiveEnergyOutSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                if (cyclePower.ReactivePowerValue < 0)
                {
                    _reactiveEnergyOutCalculation.SummUp(cyclePower.ReactivePowerValue * -1, duration, doCloseSummary);
                }
                else
                {
                    _reactiveEnergyOutCalculation.SummUp(0, duration, doCloseSummary);
                }
            }

        }

        /// <summary>
        /// Passes the cycle count to the export reactive energy accumulator.
        /// </summary>
        public void ReactiveEnergyOutUpdateNumOfCycles(int numOfCycles)
        {
            _reactiveEnergyOutCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Lazily sets up the triple export reactive energy accumulator, registers its handlers
        /// once, and adds the quantity on each call.
        /// </summary>
        public void InitiateReactiveEnergyOutCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_reactiveEnergyOutCalculationTriple == null)
            {
                _reactiveEnergyOutCalculationTriple = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ReactiveEnergyOutTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ReactiveEnergyOutTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }

            _reactiveEnergyOutCalculationTriple.AddQuantity(quantity);
        }

        /// <summary>
        /// Export split for the triple reactive accumulator: negative ReactivePowerValue is negated
        /// before summing, and zero or positive values add a zero sample.
        /// </summary>
        public void ReactiveEnergyOutTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                if (cyclePower.ReactivePowerValue < 0)
                {
                    _reactiveEnergyOutCalculationTriple.SummUp(cyclePower.ReactivePowerValue * -1, duration, doCloseSummary);
                }
                else
                {
                    _reactiveEnergyOutCalculationTriple.SummUp(0, duration, doCloseSummary);
                }
            }

        }

        /// <summary>
        /// Forwards the cycle count to the triple export reactive energy accumulator.
        /// </summary>
        public void ReactiveEnergyOutTripleUpdateNumOfCycles(int numOfCycles)
        {
            _reactiveEnergyOutCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Creates the apparent energy accumulator once and registers ApparentEnergyOutSummUp as
        /// its sum handler. Each call adds the quantity.
        /// </summary>
        public void InitiateApparentEnergyCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_apparentEnergyCalculation == null)
            {
                _apparentEnergyCalculation = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ApparentEnergyOutSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ApparentEnergyUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }

            _apparentEnergyCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Sums ApparentPowerValue as it is. Unlike the active and reactive handlers, there is no
        /// sign test, so every ICyclePower cycle contributes its raw value.
        /// </summary>
        public void ApparentEnergyOutSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                _apparentEnergyCalculation.SummUp(cyclePower.ApparentPowerValue, duration, doCloseSummary);
            }
        }

        /// <summary>
        /// Forwards the cycle count to the apparent energy accumulator.
        /// </summary>
        public void ApparentEnergyUpdateNumOfCycles(int numOfCycles)
        {
            _apparentEnergyCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Sets up the triple apparent energy accumulator on the first call, registers its handlers
        /// once, and adds the quantity on every call.
        /// </summary>
        public void InitiateApparentEnergyCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_apparentEnergyCalculationTriple == null)
            {
                _apparentEnergyCalculationTriple = new BaseCalculatedData(numberOfCycles, avgType);

                delegate_SummUpParameters del1 = ApparentEnergyTripleSummUp;
                _summUpParameterList.Add(del1);

                delegate_UpdateNumOfCycles del2 = ApparentEnergyTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(del2);
            }

            _apparentEnergyCalculationTriple.AddQuantity(quantity);
        }

        /// <summary>
        /// Sums the unmodified ApparentPowerValue of an ICyclePower cycle into the triple
        /// accumulator. Any other cycle type adds nothing.
        /// </summary>
        public void ApparentEnergyTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary,int binaryIndex)
        {
            ICyclePower cyclePower = cycle as ICyclePower;
            if (cyclePower != null)
            {
                _apparentEnergyCalculationTriple.SummUp(cyclePower.ApparentPowerValue, duration, doCloseSummary);
            }
        }

        /// <summary>
        /// Passes the cycle count to the triple apparent energy accumulator.
        /// </summary>
        public void ApparentEnergyTripleUpdateNumOfCycles(int numOfCycles)
        {
            _apparentEnergyCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }
        #endregion
    }
}

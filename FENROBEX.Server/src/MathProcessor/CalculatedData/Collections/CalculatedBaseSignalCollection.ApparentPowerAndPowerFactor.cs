/*
 * Sets up and feeds the accumulators for apparent power (total, harmonics, fundamental), eight
 * power factor variants and a triple active power value. Each region follows one pattern. An
 * Initiate method lazily builds one calculation object, adds that region's SummUp and
 * UpdateNumOfCycles methods to the class-wide _summUpParameterList and _updateNumOfCyclesList, and
 * attaches a QuantityEnum. The SummUp method then takes each cycle signal and reads one value from
 * an ICyclePower cycle or a value array from a half-cycle signal. It passes these on with the
 * duration, and only the last value of a cycle carries doCloseSummary. Initiate must run before
 * its region's other two methods, which dereference the field it creates.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {
        #region 98 apparent power

        /// <summary>
        /// Only the first call creates the accumulator and registers its delegates, so each
        /// delegate enters the lists once. Later calls only attach another QuantityEnum, and their
        /// NumberOfCycles and AvgType are not applied. For example, two calls with different Att
        /// values yield one BaseCalculatedData holding two quantities.
        /// </summary>
        public void InitiateApparentPowerCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_apparentPowerCalculation == null)
            {
                _apparentPowerCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                // These two Add calls connect the accumulator to the class's per-cycle and
                // cycle-count updates. Without them the field would exist but never receive data
                // through the shared lists.
                delegate_SummUpParameters _delegate = ApparentPowerSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = ApparentPowerUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            // Runs on every call, including the creating one, so the quantity that triggered
            // creation is attached as well.
            _apparentPowerCalculation.AddQuantity(Att);
        }

        /// <summary>
        /// Feeds one cycle's apparent power into the accumulator, always passing 0 as the last
        /// SummUp argument. A cycle that matches neither type test adds nothing.
        /// </summary>
        public void ApparentPowerSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            
            // The ICyclePower test comes first, so a cycle that would match both tests takes this
            // single-value path.
            if (cycle is ICyclePower)
            {
                // Only one value is summed on this path, so it forwards doCloseSummary unchanged.
                _apparentPowerCalculation.SummUp(((ICyclePower)cycle).ApparentPowerValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                // A half-cycle signal supplies an array. Each summed element becomes its own
                // SummUp call with the same full duration.
                double[] values = ((SignalHalfCyclePower)cycle).ApparentPowerValue;
                // With IsEqualSignals set, only values[0] is read and it is summed twice, so the
                // accumulator still receives two entries for the cycle. Any later elements are not
                // read.
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    // The first entry of the pair never closes the summary. Only the second
                    // forwards doCloseSummary, so a close cannot happen before both entries are
                    // in.
                    _apparentPowerCalculation.SummUp(values[0], duration, false, 0);
                    _apparentPowerCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    // Every element but the last goes in with false. For a two-element array [a,
                    // b], the calls are SummUp(a, duration, false) and then SummUp(b, duration,
                    // doCloseSummary).
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _apparentPowerCalculation.SummUp(values[i], duration, false, 0);
                    }
                    // The last element alone carries doCloseSummary. An empty array skips the loop
                    // and then throws IndexOutOfRangeException here, because the index evaluates
                    // to -1.
                    _apparentPowerCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);

                } 
            }
        }

        /// <summary>
        /// Reached through _updateNumOfCyclesList. A direct call before
        /// InitiateApparentPowerCalculatedData throws NullReferenceException, because the field is
        /// still null.
        /// </summary>
        public void ApparentPowerUpdateNumOfCycles(int numOfCycles)
        {
            _apparentPowerCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 99 apparent power harmonics

        /// <summary>
        /// Same lazy setup as the apparent power region, but into a separate field, so the
        /// harmonics value accumulates independently of total apparent power.
        /// </summary>
        public void InitiateApparentPowerHarmonicsCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_apparentPowerHarmonicsCalculation == null)
            {
                _apparentPowerHarmonicsCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters _delegate = ApparentPowerHarmonicsSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = ApparentPowerHarmonicsUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _apparentPowerHarmonicsCalculation.AddQuantity(Att);
        }

        /// <summary>
        /// Routes cycles exactly as ApparentPowerSummUp does, but reads ApparentPowerHarmonicsValue
        /// from whichever signal type matches.
        /// </summary>
        public void ApparentPowerHarmonicsSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            
            if (cycle is ICyclePower)
            {
                _apparentPowerHarmonicsCalculation.SummUp(((ICyclePower)cycle).ApparentPowerHarmonicsValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                double[] values = ((SignalHalfCyclePower)cycle).ApparentPowerHarmonicsValue;
                // Equal signals mean values[0] is summed twice: first with false, then with
                // doCloseSummary.
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _apparentPowerHarmonicsCalculation.SummUp(values[0], duration, false, 0);
                    _apparentPowerHarmonicsCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        // Intermediate half-cycle values never close the summary; only the call
                        // after the loop may.
                        _apparentPowerHarmonicsCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _apparentPowerHarmonicsCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        /// <summary>
        /// Throws NullReferenceException if InitiateApparentPowerHarmonicsCalculatedData has not
        /// created the field.
        /// </summary>
        public void ApparentPowerHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            _apparentPowerHarmonicsCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 100 apparent power fundamental

        /// <summary>
        /// Creates the fundamental apparent power accumulator once. Repeated calls only add
        /// quantities to it.
        /// </summary>
        public void InitiateApparentPowerFundamentalCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_apparentPowerFundamentalCalculation == null)
            {
                _apparentPowerFundamentalCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters _delegate = ApparentPowerFundamentalSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = ApparentPowerFundamentalUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _apparentPowerFundamentalCalculation.AddQuantity(Att);
        }

        /// <summary>
        /// Feeds ApparentPowerFundamentalValue into its own accumulator using the shared
        /// scalar-or-array routing.
        /// </summary>
        public void ApparentPowerFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            
            if (cycle is ICyclePower)
            {
                _apparentPowerFundamentalCalculation.SummUp(((ICyclePower)cycle).ApparentPowerFundamentalValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                // The array length decides how many SummUp calls this cycle contributes, unless
                // IsEqualSignals reduces them to two.
                double[] values = ((SignalHalfCyclePower)cycle).ApparentPowerFundamentalValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _apparentPowerFundamentalCalculation.SummUp(values[0], duration, false, 0);
                    _apparentPowerFundamentalCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _apparentPowerFundamentalCalculation.SummUp(values[i], duration, false, 0);
                    }
                    // With a single-element array the loop does nothing, and this one call both
                    // sums and may close the summary.
                    _apparentPowerFundamentalCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        /// <summary>
        /// Forwards the cycle count only to the fundamental apparent power accumulator.
        /// </summary>
        public void ApparentPowerFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            _apparentPowerFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 101 powerfactor

        /// <summary>
        /// Builds a CalculatedDataPowerFactor rather than a BaseCalculatedData and passes false as
        /// its third argument. The other three non-source power factor regions also pass false,
        /// while the four source regions pass true.
        /// </summary>
        public void InitiatePowerFactorCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorCalculation == null)
            {
                _powerFactorCalculation = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, false);
                delegate_SummUpParameters _delegate = PowerFactorSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorCalculation.AddQuantity(Att);
        }

        /// <summary>
        /// Feeds PowerFactorValue into the non-source accumulator. PowerFactorSourceSummUp reads
        /// the same property.
        /// </summary>
        public void PowerFactorSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
           
            if (cycle is ICyclePower)
            {
                _powerFactorCalculation.SummUp(((ICyclePower)cycle).PowerFactorValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)

            {
                // The same array is read whether the values are equal or not; IsEqualSignals only
                // decides which elements are used.
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorCalculation.SummUp(values[0], duration, false, 0);
                    _powerFactorCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorCalculation.SummUp(values[i], duration, false, 0);
                    }
                    // Closing is left to the final value, so the summary covers every half-cycle
                    // value of the cycle.
                    _powerFactorCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        /// <summary>
        /// Registered through _updateNumOfCyclesList when the power factor accumulator is first
        /// created.
        /// </summary>
        public void PowerFactorUpdateNumOfCycles(int numOfCycles)
        {
            _powerFactorCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 102 powerfactor true

        /// <summary>
        /// Second non-source power factor accumulator, also built with false. Its delegates go into
        /// the same shared lists as all the others here.
        /// </summary>
        public void InitiatePowerFactorTrueCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorTrueCalculation == null)
            {
                _powerFactorTrueCalculation = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, false);
                delegate_SummUpParameters _delegate = PowerFactorTrueSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorTrueUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorTrueCalculation.AddQuantity(Att);
        }

        /// <summary>
        /// Reads PowerFactorTrueValue, which PowerFactorTrueSourceSummUp also reads, so the two
        /// differ only in their accumulators.
        /// </summary>
        public void PowerFactorTrueSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _powerFactorTrueCalculation.SummUp(((ICyclePower)cycle).PowerFactorTrueValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                // As in the other regions, SummUp receives the undivided duration for each
                // half-cycle value.
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorTrueValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorTrueCalculation.SummUp(values[0], duration, false, 0);
                    _powerFactorTrueCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorTrueCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _powerFactorTrueCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }
            
        public void PowerFactorTrueUpdateNumOfCycles(int numOfCycles)
        {
            // Throws NullReferenceException unless InitiatePowerFactorTrueCalculatedData ran
            // first.
            _powerFactorTrueCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 103 powerfactorHarmonics

        /// <summary>
        /// Lazily creates the harmonics power factor accumulator with false. The parameters use
        /// lowercase names, but the behaviour matches the other Initiate methods.
        /// </summary>
        public void InitiatePowerFactorHarmonicsCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_powerFactorHarmonicsCalculation == null)
            {
                _powerFactorHarmonicsCalculation = new CalculatedDataPowerFactor(numberOfCycles, avgType, false);
                delegate_SummUpParameters _delegate = PowerFactorHarmonicsSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorHarmonicsUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorHarmonicsCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Feeds PowerFactorHarmonicsValue, which the harmonics source region also reads.
        /// </summary>
        public void PowerFactorHarmonicsSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _powerFactorHarmonicsCalculation.SummUp(((ICyclePower)cycle).PowerFactorHarmonicsValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorHarmonicsValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorHarmonicsCalculation.SummUp(values[0], duration, false, 0);
                    _powerFactorHarmonicsCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    // For a three-element array [a, b, c], a and b are summed with false here, and
                    // c follows with doCloseSummary.
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorHarmonicsCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _powerFactorHarmonicsCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        public void PowerFactorHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            // Updates the cycle count of the harmonics power factor accumulator only.
            _powerFactorHarmonicsCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 104 powerfactorFundamental

        /// <summary>
        /// Creates the fundamental power factor accumulator with false on the first call only.
        /// </summary>
        public void InitiatePowerFactorFundamentalCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorFundamentalCalculation == null)
            {
                _powerFactorFundamentalCalculation = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, false);
                delegate_SummUpParameters _delegate = PowerFactorFundamentalSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorFundamentalUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorFundamentalCalculation.AddQuantity(Att);
        }

        /// <summary>
        /// Routes PowerFactorFundamentalValue with the same scalar, equal-pair or array rules as
        /// the other regions.
        /// </summary>
        public void PowerFactorFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _powerFactorFundamentalCalculation.SummUp(((ICyclePower)cycle).PowerFactorFundamentalValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorFundamentalValue;
                // The equal case always produces exactly two SummUp calls, whatever the array
                // length.
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorFundamentalCalculation.SummUp(values[0], duration, false, 0);
                    _powerFactorFundamentalCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorFundamentalCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _powerFactorFundamentalCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        public void PowerFactorFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            // Forwards the cycle count; fails with NullReferenceException if the field was never
            // created.
            _powerFactorFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 105 powerfactorSource

        public void InitiatePowerFactorSourceCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorCalculationSource == null)
            {
                // Passes true as the third constructor argument, unlike the non-source region that
                // reads the same PowerFactorValue. The field name also differs in order from the
                // other source fields.
                _powerFactorCalculationSource = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, true);
                delegate_SummUpParameters _delegate = PowerFactorSourceSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorSourceUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorCalculationSource.AddQuantity(Att);
        }

        /// <summary>
        /// Reads the same PowerFactorValue as PowerFactorSummUp, so any difference between the two
        /// results comes only from the accumulator built with true.
        /// </summary>
        public void PowerFactorSourceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {

            if (cycle is ICyclePower)
            {
                _powerFactorCalculationSource.SummUp(((ICyclePower)cycle).PowerFactorValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)

            {
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorCalculationSource.SummUp(values[0], duration, false, 0);
                    // The second summing of values[0] is the only one in the equal case that may
                    // close the summary.
                    _powerFactorCalculationSource.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorCalculationSource.SummUp(values[i], duration, false, 0);
                    }
                    _powerFactorCalculationSource.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        public void PowerFactorSourceUpdateNumOfCycles(int numOfCycles)
        {
            // Updates only the source power factor accumulator. The non-source one has its own
            // delegate in the list.
            _powerFactorCalculationSource.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 106 powerfactorTrueSource

        public void InitiatePowerFactorTrueSourceCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorTrueCalculationSource == null)
            {
                // Source counterpart of the power factor true region, built with true.
                _powerFactorTrueCalculationSource = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, true);
                delegate_SummUpParameters _delegate = PowerFactorTrueSourceSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorTrueSourceUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorTrueCalculationSource.AddQuantity(Att);
        }

        /// <summary>
        /// Reads PowerFactorTrueValue, which PowerFactorTrueSummUp also reads, into the accumulator
        /// created with true.
        /// </summary>
        public void PowerFactorTrueSourceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _powerFactorTrueCalculationSource.SummUp(((ICyclePower)cycle).PowerFactorTrueValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorTrueValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorTrueCalculationSource.SummUp(values[0], duration, false, 0);
                    _powerFactorTrueCalculationSource.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorTrueCalculationSource.SummUp(values[i], duration, false, 0);
                    }
                    // Throws IndexOutOfRangeException for an empty array that is not flagged as
                    // equal.
                    _powerFactorTrueCalculationSource.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        public void PowerFactorTrueSourceUpdateNumOfCycles(int numOfCycles)
        {
            // Throws NullReferenceException unless InitiatePowerFactorTrueSourceCalculatedData
            // created the field.
            _powerFactorTrueCalculationSource.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 107 powerfactorHarmonicsSource

        public void InitiatePowerFactorSourceHarmonicsCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_powerFactorHarmonicsSourceCalculation == null)
            {
                // Source harmonics accumulator, constructed with true. Only the first Initiate
                // call reaches this line.
                _powerFactorHarmonicsSourceCalculation = new CalculatedDataPowerFactor(numberOfCycles, avgType, true);
                delegate_SummUpParameters _delegate = PowerFactorHarmonicsSourceSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorHarmonicsSourceUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorHarmonicsSourceCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Reads PowerFactorHarmonicsValue, which PowerFactorHarmonicsSummUp also reads, into the
        /// source accumulator.
        /// </summary>
        public void PowerFactorHarmonicsSourceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _powerFactorHarmonicsSourceCalculation.SummUp(((ICyclePower)cycle).PowerFactorHarmonicsValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorHarmonicsValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorHarmonicsSourceCalculation.SummUp(values[0], duration, false, 0);
                    _powerFactorHarmonicsSourceCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorHarmonicsSourceCalculation.SummUp(values[i], duration, false, 0);
                    }
                    // Final value of the cycle; it alone passes doCloseSummary through.
                    _powerFactorHarmonicsSourceCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        public void PowerFactorHarmonicsSourceUpdateNumOfCycles(int numOfCycles)
        {
            // Forwards the cycle count to the source harmonics accumulator.
            _powerFactorHarmonicsSourceCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 108 powerfactorFundamentalSource

        public void InitiatePowerFactorSourceFundamentalCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_powerFactorFundamentalSourceCalculation == null)
            {
                // Source fundamental accumulator, constructed with true, registered once however
                // many quantities are added.
                _powerFactorFundamentalSourceCalculation = new CalculatedDataPowerFactor(NumberOfCycles, AvgType, true);
                delegate_SummUpParameters _delegate = PowerFactorFundamentalSourceSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = PowerFactorFundamentalSourceUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _powerFactorFundamentalSourceCalculation.AddQuantity(Att);
        }

        /// <summary>
        /// Reads PowerFactorFundamentalValue, which PowerFactorFundamentalSummUp also reads, into
        /// the accumulator created with true.
        /// </summary>
        public void PowerFactorFundamentalSourceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _powerFactorFundamentalSourceCalculation.SummUp(((ICyclePower)cycle).PowerFactorFundamentalValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                double[] values = ((SignalHalfCyclePower)cycle).PowerFactorFundamentalValue;
                if (((SignalHalfCyclePower)cycle).IsEqualSignals)
                {
                    _powerFactorFundamentalSourceCalculation.SummUp(values[0], duration, false, 0);
                    // Both equal-case calls use values[0]; only this second one may close.
                    _powerFactorFundamentalSourceCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _powerFactorFundamentalSourceCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _powerFactorFundamentalSourceCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        public void PowerFactorFundamentalSourceUpdateNumOfCycles(int numOfCycles)
        {
            // Throws NullReferenceException if InitiatePowerFactorSourceFundamentalCalculatedData
            // has not run.
            _powerFactorFundamentalSourceCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion

        #region 203 activepower triple

        public void InitiateActivePowerCalculatedDataTriple(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_activePowerCalculationTriple == null)
            {
                // Uses a BaseCalculatedData, like the apparent power regions, rather than a
                // CalculatedDataPowerFactor.
                _activePowerCalculationTriple = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegate = ActivePowerTripleSummUp;
                _summUpParameterList.Add(_delegate);
                delegate_UpdateNumOfCycles _delegate2 = ActivePowerTripleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(_delegate2);
            };
            _activePowerCalculationTriple.AddQuantity(quantity);
        }

        /// <summary>
        /// Reads ActivePowerValue. Its half-cycle branch tests for SignalHalfCyclePowerTriple, not
        /// SignalHalfCyclePower as the other regions do.
        /// </summary>
        public void ActivePowerTripleSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            
            if (cycle is ICyclePower)
            {
                _activePowerCalculationTriple.SummUp(((ICyclePower)cycle).ActivePowerValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePowerTriple) 
            {
                double[] values = ((SignalHalfCyclePowerTriple)cycle).ActivePowerValue;
                // The IsEqualSignals flag comes from the triple half-cycle signal. When it is set,
                // values[0] is summed twice as in the other regions.
                if (((SignalHalfCyclePowerTriple)cycle).IsEqualSignals)
                {
                    _activePowerCalculationTriple.SummUp(values[0], duration, false, 0);
                    _activePowerCalculationTriple.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _activePowerCalculationTriple.SummUp(values[i], duration, false, 0);
                    }
                    // The last triple value closes the summary if doCloseSummary is true, after
                    // all earlier values were summed with false.
                    _activePowerCalculationTriple.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }

        public void ActivePowerTripleUpdateNumOfCycles(int numOfCycles)
        {
            // Forwards the cycle count to the triple active power accumulator, which must already
            // exist.
            _activePowerCalculationTriple.UpdateNumOfCycles(numOfCycles);
        }

        #endregion
    }
}

/*
 * Sets up and feeds per-cycle accumulators for harmonic angles, harmonic angles relative to V1,
 * interharmonic amplitudes and angles, interharmonic subgroups and groups, phasors and half-cycle
 * RMS values. Each Initiate method creates its container on the first call. Only on that first
 * call does it append its summ-up delegate, and for most kinds an update-number-of-cycles
 * delegate, to the shared _summUpParameterList and _updateNumOfCyclesList. That way each container
 * is fed once per cycle, however many quantities or harmonic numbers are registered. Later calls
 * only add keys or quantities. The summ-up methods cast the incoming cycle to the signal type they
 * read and hand its values, the duration and the close flag to the accumulators, so Initiate has
 * to run before cycles arrive.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using System.Collections.Generic;
using static FENROBEX.Server.MathProcessor.CalculatedData.Collections.CalculatedBaseSignalCollection;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {
        #region SingleInterHarmonic
        /// <summary>
        /// Registers one harmonic number for angle tracking, with one accumulator per harmonic
        /// number that collects every quantity requested for it. Repeated calls with the same
        /// number reuse that accumulator and only add the quantity.
        /// </summary>
        public void InitiateSingleHarmonicsAngleCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedDataInterHarmonicBase calculatedDataInterHarmonic;

            // The null check guards the delegate registration, so SingaleHarmonicAngleSummUp is
            // added to the shared lists exactly once even when many harmonic numbers are
            // registered. Without it, every harmonic would be summed once per registration on each
            // cycle.
            if (_calculatedDataHarmonicAngleSingle == null)
            {
                _calculatedDataHarmonicAngleSingle = new Dictionary<int, CalculatedDataInterHarmonicBase>();
                delegate_SummUpParameters delegateSummUp = SingaleHarmonicAngleSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = SingleHarmonicAngleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }

            // TryGetValue leaves the out variable null when the key is absent, and that null is
            // the signal to create a new accumulator for this harmonic with the given avgType. An
            // existing accumulator keeps the avgType it was first created with.
            _calculatedDataHarmonicAngleSingle.TryGetValue(harmonicNumber, out calculatedDataInterHarmonic);
            if (calculatedDataInterHarmonic == null)
            {
                calculatedDataInterHarmonic = new CalculatedDataInterHarmonicBase(avgType);
                _calculatedDataHarmonicAngleSingle.Add(harmonicNumber, calculatedDataInterHarmonic);
            }
            calculatedDataInterHarmonic.AddQuantity(quantity);
        }

        /// <summary>
        /// Runs once per cycle through the summ-up delegate list. It builds a lookup from harmonic
        /// key to its position in the arrays returned by the cycle, then feeds each tracked
        /// harmonic. The direct cast throws if the cycle is not a SignalCycleVirtualChannel.
        /// </summary>
        public void SingaleHarmonicAngleSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] harmonicKeysAll;
            double[][] harmonicKeyValueAll;
            ((SignalCycleVirtualChannel)cycle).GetAllHarmonicsAmpAngValue(out harmonicKeysAll, out harmonicKeyValueAll);
            // Maps each harmonic key to its row in harmonicKeyValueAll. The indexer assignment
            // means a duplicated key keeps the row of its last occurrence. For example, keys [1,
            // 3, 5] give 1→0, 3→1 and 5→2.
            Dictionary<int, int> harmonicKeyIndex = new Dictionary<int, int>();
            for (int i = 0; i < harmonicKeysAll.Length; i++)
            {
                harmonicKeyIndex[harmonicKeysAll[i]] = i;
            }

            double[] data;
            foreach (var item in _calculatedDataHarmonicAngleSingle)
            {
                int index;
                // Continuing the example, a tracked harmonic 3 reads row 1, and its first two
                // entries go in as the first two SummUp arguments, with NaN as the third. A
                // tracked harmonic 7 is not among the keys, so it is summed with NaN in all three
                // positions; its duration and close flag still advance with the other harmonics.
                if (harmonicKeyIndex.TryGetValue(item.Key, out index))
                {
                    data = harmonicKeyValueAll[index];
                    item.Value.SummUp(data[0], data[1], double.NaN, duration, doCloseSummUP);
                }
                else
                { item.Value.SummUp(double.NaN, double.NaN, double.NaN, duration, doCloseSummUP); }
            }
        }

        /// <summary>
        /// Pushes a new cycle count into every single-harmonic angle accumulator. It is reached
        /// through _updateNumOfCyclesList.
        /// </summary>
        public void SingleHarmonicAngleUpdateNumOfCycles(int numOfCycles)
        {
            foreach (var item in _calculatedDataHarmonicAngleSingle.Values)
            {
                item.UpdateNumOfCycles(numOfCycles);
            }
        }
        #endregion

        #region AllHarmonics
        /// <summary>
        /// Registers a quantity for the all-harmonics angle container. The container is created
        /// only on the first call, and its avgType and freqEnum are fixed at that point; later
        /// calls only add the quantity.
        /// </summary>
        public void InitiateAllHarmonicsAngleCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType, BaseFrequencyEnum freqEnum)
        {
            if (_calculatedDataHarmonicsAngleAll == null)
            {
                _calculatedDataHarmonicsAngleAll = new CalculatedDataInterHarmonicAll(avgType, freqEnum);
                delegate_SummUpParameters delegateSummUp = AllHarmonicsAngleSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateNumOfCycles = AllHarmonicsAngleUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateNumOfCycles);
            }
            _calculatedDataHarmonicsAngleAll.AddQuantity(quantity);
        }

        /// <summary>
        /// Converts every harmonic the cycle reports into a SignalInterHarmonic keyed by harmonic
        /// number, passing NaN as the last constructor argument. The whole map then goes to
        /// SummUpAll together with the duration and close flag.
        /// </summary>
        public void AllHarmonicsAngleSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] harmonicKeysAll;
            double[][] harmonicKeyValueAll;
            ((SignalCycleVirtualChannel)cycle).GetAllHarmonicsAmpAngValue(out harmonicKeysAll, out harmonicKeyValueAll);
            // Dictionary.Add throws on a repeated key. Unlike the single-harmonic path, which
            // tolerates duplicates, this path needs the harmonic keys from the cycle to be unique.
            Dictionary<int, SignalInterHarmonic> keyAndValues = new Dictionary<int, SignalInterHarmonic>();
            for (int i = 0; i < harmonicKeysAll.Length; i++)
            {
                keyAndValues.Add(harmonicKeysAll[i], new SignalInterHarmonic(harmonicKeysAll[i], harmonicKeyValueAll[i][0], harmonicKeyValueAll[i][1], double.NaN));
            }
            _calculatedDataHarmonicsAngleAll.SummUpAll(keyAndValues, duration, doCloseSummUP);
        }

        /// <summary>
        /// Forwards the new cycle count to the single all-harmonics angle container.
        /// </summary>
        public void AllHarmonicsAngleUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataHarmonicsAngleAll.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region SingleInterHarmonicRelToV1

        /// <summary>
        /// Same scheme as InitiateSingleHarmonicsAngleCalculatedData, but it uses its own
        /// dictionary and delegates. Angles relative to V1 therefore accumulate separately from
        /// absolute angles, even for the same harmonic number.
        /// </summary>
        public void InitiateSingleHarmonicsAngleRelativeToV1CalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedDataInterHarmonicBase calculatedDataInterHarmonic;

            // The first call registers the relative-to-V1 summ-up and cycle-count delegates. Later
            // calls only add harmonic numbers or quantities.
            if (_calculatedDataHarmonicAngleRelativeToV1Single == null)
            {
                _calculatedDataHarmonicAngleRelativeToV1Single = new Dictionary<int, CalculatedDataInterHarmonicBase>();
                delegate_SummUpParameters delegateSummUp = SingaleHarmonicAngleRelativeToV1SummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = SingleHarmonicAngleRelativeToV1UpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }

            _calculatedDataHarmonicAngleRelativeToV1Single.TryGetValue(harmonicNumber, out calculatedDataInterHarmonic);
            if (calculatedDataInterHarmonic == null)
            {
                calculatedDataInterHarmonic = new CalculatedDataInterHarmonicBase(avgType);
                _calculatedDataHarmonicAngleRelativeToV1Single.Add(harmonicNumber, calculatedDataInterHarmonic);
            }
            calculatedDataInterHarmonic.AddQuantity(quantity);
        }

        /// <summary>
        /// Mirrors SingaleHarmonicAngleSummUp, but reads its arrays from
        /// GetAllHarmonicsAmpAngValueRelativeToV1. A tracked harmonic that is absent from the
        /// returned keys is summed with NaN in every value position.
        /// </summary>
        public void SingaleHarmonicAngleRelativeToV1SummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] harmonicKeysAll;
            double[][] harmonicKeyValueAll;
            ((SignalCycleVirtualChannel)cycle).GetAllHarmonicsAmpAngValueRelativeToV1(out harmonicKeysAll, out harmonicKeyValueAll);
            // The key-to-row lookup is rebuilt on every cycle, because the set and order of
            // harmonic keys returned can differ from cycle to cycle.
            Dictionary<int, int> harmonicKeyIndex = new Dictionary<int, int>();
            for (int i = 0; i < harmonicKeysAll.Length; i++)
            {
                harmonicKeyIndex[harmonicKeysAll[i]] = i;
            }

            double[] data;
            foreach (var item in _calculatedDataHarmonicAngleRelativeToV1Single)
            {
                int index;
                if (harmonicKeyIndex.TryGetValue(item.Key, out index))
                {
                    data = harmonicKeyValueAll[index];
                    item.Value.SummUp(data[0], data[1], double.NaN, duration, doCloseSummUP);

                }
                else
                { item.Value.SummUp(double.NaN, double.NaN, double.NaN, duration, doCloseSummUP); }
            }
        }

        /// <summary>
        /// Pushes the new cycle count into each relative-to-V1 single-harmonic accumulator.
        /// </summary>
        public void SingleHarmonicAngleRelativeToV1UpdateNumOfCycles(int numOfCycles)
        {
            foreach (var item in _calculatedDataHarmonicAngleRelativeToV1Single.Values)
            {
                item.UpdateNumOfCycles(numOfCycles);
            }
        }
        #endregion

        #region AllHarmonicsRelativeToV1
        /// <summary>
        /// Creates the relative-to-V1 all-harmonics container only once, with the first call's
        /// avgType and freqEnum, and registers its two delegates then.
        /// </summary>
        public void InitiateAllHarmonicsAngleRelativeToV1CalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType, BaseFrequencyEnum freqEnum)
        {
            if (_calculatedDataHarmonicsAngleRelativeToV1All == null)
            {
                _calculatedDataHarmonicsAngleRelativeToV1All = new CalculatedDataInterHarmonicAll(avgType, freqEnum);
                delegate_SummUpParameters delegateSummUp = AllHarmonicsAngleRelativeToV1SummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateNumOfCycles = AllHarmonicsAngleRelativeToV1UpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateNumOfCycles);
            }
            _calculatedDataHarmonicsAngleRelativeToV1All.AddQuantity(quantity);
        }

        /// <summary>
        /// Builds the same harmonic-number map as AllHarmonicsAngleSummUp, but from the
        /// relative-to-V1 values. Keys must again be unique, because Dictionary.Add throws on a
        /// repeat.
        /// </summary>
        public void AllHarmonicsAngleRelativeToV1SummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] harmonicKeysAll;
            double[][] harmonicKeyValueAll;
            ((SignalCycleVirtualChannel)cycle).GetAllHarmonicsAmpAngValueRelativeToV1(out harmonicKeysAll, out harmonicKeyValueAll);
            Dictionary<int, SignalInterHarmonic> keyAndValues = new Dictionary<int, SignalInterHarmonic>();
            for (int i = 0; i < harmonicKeysAll.Length; i++)
            {
                keyAndValues.Add(harmonicKeysAll[i], new SignalInterHarmonic(harmonicKeysAll[i], harmonicKeyValueAll[i][0], harmonicKeyValueAll[i][1], double.NaN));
            }
            _calculatedDataHarmonicsAngleRelativeToV1All.SummUpAll(keyAndValues, duration, doCloseSummUP);
        }

        /// <summary>
        /// Forwards the cycle count to the relative-to-V1 all-harmonics container.
        /// </summary>
        public void AllHarmonicsAngleRelativeToV1UpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataHarmonicsAngleRelativeToV1All.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region InterHarmonics
        /// <summary>
        /// Registers an interharmonic number for amplitude only. It shares
        /// _calculatedDataSingleInterHarmonic and its delegates with
        /// InitiateSingleInterHarmonicAngleCalculatedData, so whichever of the two runs first
        /// registers the delegates.
        /// </summary>
        public void InitiateCalculatedDataSingleInterHarmonicAmplitude(int numberOfCycles, QuantityEnum quantity, int interHarmonicNumber, AvgCalculationType avgType)
        {
            CalculatedDataInterHarmonicBase calculatedDataInterHarmonic;

            if (_calculatedDataSingleInterHarmonic == null)
            {
                _calculatedDataSingleInterHarmonic = new Dictionary<int, CalculatedDataInterHarmonicBase>();
                delegate_SummUpParameters delegateSummUp = SingleInterHarmonicsSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = SingleInterHarmonicsUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }

            // One accumulator per interharmonic number collects all requested quantities.
            // Amplitude and angle requests for the same number land in the same accumulator.
            _calculatedDataSingleInterHarmonic.TryGetValue(interHarmonicNumber, out calculatedDataInterHarmonic);
            if (calculatedDataInterHarmonic == null)
            {
                calculatedDataInterHarmonic = new CalculatedDataInterHarmonicBase(avgType);
                _calculatedDataSingleInterHarmonic.Add(interHarmonicNumber, calculatedDataInterHarmonic);
            }
            calculatedDataInterHarmonic.AddQuantity(quantity);
        }

        /// <summary>
        /// Identical to the amplitude initiator except for setting _isInterHarmonicAngleNeeded.
        /// Once any angle is requested, every single interharmonic in this dictionary is summed
        /// with angles as well, including those registered only for amplitude.
        /// </summary>
        public void InitiateSingleInterHarmonicAngleCalculatedData(int numberOfCycles, QuantityEnum quantity, int interHarmonicNumber, AvgCalculationType avgType)
        {
            CalculatedDataInterHarmonicBase calculatedDataInterHarmonic;

            if (_calculatedDataSingleInterHarmonic == null)
            {
                _calculatedDataSingleInterHarmonic = new Dictionary<int, CalculatedDataInterHarmonicBase>();
                delegate_SummUpParameters delegateSummUp = SingleInterHarmonicsSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = SingleInterHarmonicsUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }

            _calculatedDataSingleInterHarmonic.TryGetValue(interHarmonicNumber, out calculatedDataInterHarmonic);
            if (calculatedDataInterHarmonic == null)
            {
                calculatedDataInterHarmonic = new CalculatedDataInterHarmonicBase(avgType);
                _calculatedDataSingleInterHarmonic.Add(interHarmonicNumber, calculatedDataInterHarmonic);
            }
            calculatedDataInterHarmonic.AddQuantity(quantity);
            // The flag is never cleared here, and AllInterHarmonicsSummUp reads it too. An angle
            // request on the single path therefore also switches the all-interharmonics path to
            // SummUpAll.
            _isInterHarmonicAngleNeeded = true;
        }

        /// <summary>
        /// Reads the interharmonic map from the cycle, which must be a SignalClassABase or the cast
        /// throws. It then takes one of two loops, depending on whether any angle was requested.
        /// </summary>
        public void SingleInterHarmonicsSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            Dictionary<int, SignalInterHarmonic> keyAndValues = ((SignalClassABase)cycle).InterHarmonicKeyAndValuesAll;
            if (_isInterHarmonicAngleNeeded)
            {
                foreach (var item in _calculatedDataSingleInterHarmonic)
                {
                    double amplitude = 0;
                    double angle = double.NaN;
                    double phasorAngle = double.NaN;
                    SignalInterHarmonic interHarmonic;
                    // A tracked interharmonic that is missing from the cycle's map is summed as
                    // amplitude 0 with NaN angle and phasor angle. The single-harmonic angle path
                    // uses NaN for a missing amplitude instead.
                    if (keyAndValues.TryGetValue(item.Key, out interHarmonic))
                    {
                        amplitude = interHarmonic.Amplitude;
                        angle = interHarmonic.Angle;
                        phasorAngle = interHarmonic.PhasorAngle;
                    }
                    item.Value.SummUp(amplitude, angle, phasorAngle, duration, doCloseSummary);
                }
            }
            else
            {
                // Amplitude-only path. It calls the three-argument SummUp overload, and a missing
                // interharmonic contributes amplitude 0.
                foreach (var item in _calculatedDataSingleInterHarmonic)
                {
                    double amplitude = 0;
                    SignalInterHarmonic interHarmonic;
                    if (keyAndValues.TryGetValue(item.Key, out interHarmonic))
                    {
                        amplitude = interHarmonic.Amplitude;
                    }
                    item.Value.SummUp(amplitude, duration, doCloseSummary);
                }
            }
        }

        /// <summary>
        /// Pushes the new cycle count into each single-interharmonic accumulator.
        /// </summary>
        public void SingleInterHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            foreach (var item in _calculatedDataSingleInterHarmonic.Values)
            {
                item.UpdateNumOfCycles(numOfCycles);
            }
        }
        #endregion

        #region AllInterHarmonics
        /// <summary>
        /// Amplitude and angle initiators share one CalculatedDataInterHarmonicAll container. It is
        /// built with the avgType and freqEnum of whichever initiator is called first.
        /// </summary>
        public void InitiateAllInterHarmonicsAmplitudeCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType, BaseFrequencyEnum freqEnum)
        {
            if (_calculatedDataAllInterHarmonics == null)
            {
                _calculatedDataAllInterHarmonics = new CalculatedDataInterHarmonicAll(avgType, freqEnum);
                delegate_SummUpParameters delegateSummUp = AllInterHarmonicsSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateNumOfCycles = AllInterHarmonicsUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateNumOfCycles);
            }
            _calculatedDataAllInterHarmonics.AddQuantity(quantity);
        }

        /// <summary>
        /// Same as the amplitude initiator, plus setting the shared _isInterHarmonicAngleNeeded
        /// flag that makes both interharmonic summ-up methods include angles.
        /// </summary>
        public void InitiateAllInterHarmonicsAngleCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType, BaseFrequencyEnum freqEnum)
        {
            if (_calculatedDataAllInterHarmonics == null)
            {
                _calculatedDataAllInterHarmonics = new CalculatedDataInterHarmonicAll(avgType, freqEnum);
                delegate_SummUpParameters delegateSummUp = AllInterHarmonicsSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateNumOfCycles = AllInterHarmonicsUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateNumOfCycles);
            }
            _calculatedDataAllInterHarmonics.AddQuantity(quantity);
            _isInterHarmonicAngleNeeded = true;
        }

        /// <summary>
        /// Sends the full interharmonic map to the container. SummUpAll is used when any angle was
        /// requested anywhere in this collection, and SummUpAmplitude otherwise. The map comes from
        /// InterHarmonicValuesAll, not from the InterHarmonicKeyAndValuesAll property read on the
        /// single path.
        /// </summary>
        public void AllInterHarmonicsSummUp(ICycleSignal cycle, double duration, bool doCloseCalculation, int binaryIndex)
        {
            Dictionary<int, SignalInterHarmonic> keyAndValues = ((SignalClassABase)cycle).InterHarmonicValuesAll;
            if (_isInterHarmonicAngleNeeded)
            {
                _calculatedDataAllInterHarmonics.SummUpAll(keyAndValues, duration, doCloseCalculation);
            }
            else
            {
                _calculatedDataAllInterHarmonics.SummUpAmplitude(keyAndValues, duration, doCloseCalculation);
            }
        }

        /// <summary>
        /// Forwards the new cycle count to the all-interharmonics container.
        /// </summary>
        public void AllInterHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataAllInterHarmonics.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region SingleInterHarmonicSubGroup
        /// <summary>
        /// Registers an interharmonic subgroup number. Each number gets a CalculatedDataHarmonic
        /// created with the numberOfCycles and avgType of the first call for that number.
        /// </summary>
        public void InitiateSingaleInterHarmonicSubGroupCalculatedData(int numberOfCycles, QuantityEnum quantity, int interHarmonicNumber, AvgCalculationType avgType)
        {
            CalculatedDataHarmonic calculatedDataInterHarmonic;

            if (_calculatedDataSingleInterHarmonicSubGroup == null)
            {
                _calculatedDataSingleInterHarmonicSubGroup = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters delegateSummUp = SingaleInterHarmonicsSubGroupSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = SingleInterHarmonicsSubGroupUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }

            // Missing numbers get a new accumulator, and existing ones only gain the quantity.
            _calculatedDataSingleInterHarmonicSubGroup.TryGetValue(interHarmonicNumber, out calculatedDataInterHarmonic);
            if (calculatedDataInterHarmonic == null)
            {
                calculatedDataInterHarmonic = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataSingleInterHarmonicSubGroup.Add(interHarmonicNumber, calculatedDataInterHarmonic);
            }
            calculatedDataInterHarmonic.AddQuantity(quantity);
        }

        /// <summary>
        /// Looks up each tracked subgroup in the cycle's InterHarmonicSubGroupeAll array by
        /// position. Subgroup numbers are 1-based: number 1 reads element 0 and number 5 reads
        /// element 4. A number of 0 or one larger than the array length throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SingaleInterHarmonicsSubGroupSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            double[] keyAndValues = ((SignalClassABase)cycle).InterHarmonicSubGroupeAll;
            foreach (var item in _calculatedDataSingleInterHarmonicSubGroup)
            {
                int index = item.Key - 1;
                double value = keyAndValues[index];
                // The close flag is handed to every accumulator on the same cycle, so all tracked
                // subgroups close together.
                item.Value.SummUp(value, duration, doCloseSummary, 0);
            }

        }

        /// <summary>
        /// Pushes the new cycle count into every tracked subgroup accumulator.
        /// </summary>
        public void SingleInterHarmonicsSubGroupUpdateNumOfCycles(int numOfCycles)
        {
            foreach (var item in _calculatedDataSingleInterHarmonicSubGroup.Values)
            {
                item.UpdateNumOfCycles(numOfCycles);
            }
        }
        #endregion

        #region AllInterHarmonicsSubGroup
        /// <summary>
        /// Creates one CalculatedDataAllHarmonic sized with NUM_OF_DEFULT_HARMONICS_CLASS_A, using
        /// the first call's numberOfCycles and avgType. Later calls only add quantities.
        /// </summary>
        public void InitiateAllInterHarmonicsSubGroupCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataAllInterHarmonicsSubGroup == null)
            {
                _calculatedDataAllInterHarmonicsSubGroup = new CalculatedDataAllHarmonic(NUM_OF_DEFULT_HARMONICS_CLASS_A, numberOfCycles, avgType);
                delegate_SummUpParameters delegateSummUp = AllInterHarmonicsSubGroupSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = AllInterHarmonicsSubGroupUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }
            _calculatedDataAllInterHarmonicsSubGroup.AddQuantity(quantity);
        }

        /// <summary>
        /// Feeds every element of the subgroup array under its 1-based number. An array of 3 values
        /// becomes SummUp(1, v0), SummUp(2, v1) and SummUp(3, v2).
        /// </summary>
        public void AllInterHarmonicsSubGroupSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            double[] keyAndValues = ((SignalClassABase)cycle).InterHarmonicSubGroupeAll;
            for (int i = 0; i < keyAndValues.Length; i++)
            {
                _calculatedDataAllInterHarmonicsSubGroup.SummUp(i + 1, keyAndValues[i], duration);
            }
            // Duration is added once per cycle after all values, not once per value. Closing comes
            // only after both steps, so the closed result includes this cycle.
            _calculatedDataAllInterHarmonicsSubGroup.AddDuration(duration);
            if (doCloseSummary)
            {
                _calculatedDataAllInterHarmonicsSubGroup.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Forwards the new cycle count to the all-subgroups container.
        /// </summary>
        public void AllInterHarmonicsSubGroupUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataAllInterHarmonicsSubGroup.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region SingleInterHarmonicGroup

        /// <summary>
        /// Registers an interharmonic group number. It follows the same one-accumulator-per-number
        /// scheme as the subgroup initiator, but uses its own dictionary and delegates.
        /// </summary>
        public void InitiateCalculatedDataSingleInterHarmonicGroup(int numberOfCycles, QuantityEnum quantity, int interHarmonicNumber, AvgCalculationType avgType)
        {
            CalculatedDataHarmonic calculatedDataInterHarmonic;

            if (_calculatedDataSingleInterHarmonicGroup == null)
            {
                _calculatedDataSingleInterHarmonicGroup = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters delegateSummUp = SingleInterHarmonicsGroupSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = SingleInterHarmonicsGroupUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }

            // Reuses the accumulator for a number that is already registered, so repeated calls
            // only add quantities.
            _calculatedDataSingleInterHarmonicGroup.TryGetValue(interHarmonicNumber, out calculatedDataInterHarmonic);
            if (calculatedDataInterHarmonic == null)
            {
                calculatedDataInterHarmonic = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataSingleInterHarmonicGroup.Add(interHarmonicNumber, calculatedDataInterHarmonic);
            }
            calculatedDataInterHarmonic.AddQuantity(quantity);
        }

        /// <summary>
        /// Like the subgroup path, this reads the cycle's InterHarmonicGroupeAll array at position
        /// number − 1, so group numbers must lie between 1 and the array length. This path forwards
        /// the caller's binaryIndex to each accumulator.
        /// </summary>
        public void SingleInterHarmonicsGroupSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            double[] keyAndValues = ((SignalClassABase)cycle).InterHarmonicGroupeAll;
            foreach (var item in _calculatedDataSingleInterHarmonicGroup)
            {
                int index = item.Key - 1;
                double value = keyAndValues[index];
                item.Value.SummUp(value, duration, doCloseSummary, binaryIndex);
            }
        }

        /// <summary>
        /// Pushes the new cycle count into each tracked group accumulator.
        /// </summary>
        public void SingleInterHarmonicsGroupUpdateNumOfCycles(int numOfCycles)
        {
            foreach (var item in _calculatedDataSingleInterHarmonicGroup.Values)
            {
                item.UpdateNumOfCycles(numOfCycles);
            }
        }
        #endregion

        #region AllInterHarmonicsGroup
        /// <summary>
        /// Creates the all-groups container once, sized with NUM_OF_DEFULT_HARMONICS_CLASS_A, and
        /// registers its delegates at that time.
        /// </summary>
        public void InitiateCalculatedDataAllInterHarmonicsGroup(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataAllInterHarmonicsGroup == null)
            {
                _calculatedDataAllInterHarmonicsGroup = new CalculatedDataAllHarmonic(NUM_OF_DEFULT_HARMONICS_CLASS_A, numberOfCycles, avgType);
                delegate_SummUpParameters delegateSummUp = AllInterHarmonicsGroupSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = AllInterHarmonicsGroupUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }
            _calculatedDataAllInterHarmonicsGroup.AddQuantity(quantity);
        }

        /// <summary>
        /// Sums every group value under its 1-based number, adds the cycle duration once, and then
        /// closes if requested. This is the same order as AllInterHarmonicsSubGroupSummUp.
        /// </summary>
        public void AllInterHarmonicsGroupSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            double[] keyAndValues = ((SignalClassABase)cycle).InterHarmonicGroupeAll;
            for (int i = 0; i < keyAndValues.Length; i++)
            {
                _calculatedDataAllInterHarmonicsGroup.SummUp(i  + 1, keyAndValues[i], duration);
            }
            _calculatedDataAllInterHarmonicsGroup.AddDuration(duration);
            if (doCloseSummary)
            {
                _calculatedDataAllInterHarmonicsGroup.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Forwards the new cycle count to the all-groups container.
        /// </summary>
        public void AllInterHarmonicsGroupUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataAllInterHarmonicsGroup.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region PhasorCalculatedData

        /// <summary>
        /// Creates one CalculatedDataAngle on the first call, built from numberOfCycles alone, and
        /// registers the phasor delegates. Later calls only add the quantity.
        /// </summary>
        public void InitiatePhasorCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_phasorCalculation == null)
            {
                _phasorCalculation = new CalculatedDataAngle(numberOfCycles);
                delegate_SummUpParameters delegateSummUp = PhasorSummUp;
                _summUpParameterList.Add(delegateSummUp);
                delegate_UpdateNumOfCycles delegateSummUpNumOfCycles = PhasorUpdateNumOfCycles;
                _updateNumOfCyclesList.Add(delegateSummUpNumOfCycles);
            }
            _phasorCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// The as cast yields null for a cycle that is not a SignalCycleVirtualChannel, and the
        /// next line then throws NullReferenceException. The phasor value and the fundamental RMS
        /// value go to the accumulator together, with a fixed index of 0.
        /// </summary>
        public void PhasorSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalCycleVirtualChannel vSignal = cycle as SignalCycleVirtualChannel;
            _phasorCalculation.SummUp(vSignal.PhasorValue, vSignal.RMSFundamentalValue, doCloseSummary, 0);
        }

        /// <summary>
        /// Forwards the new cycle count to the phasor accumulator.
        /// </summary>
        public void PhasorUpdateNumOfCycles(int numOfCycles)
        {
            _phasorCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion


        #region Time
        /// <summary>
        /// Creates the time accumulator with zero cycles and no averaging. No delegate is
        /// registered here, so the per-cycle summ-up loop never feeds it from this method.
        /// </summary>
        public void InitiateTimeCalculatedData()
        {
            if (_timeCalculation == null)
            {
                _timeCalculation = new BaseCalculatedData(0, AvgCalculationType.None);
            }
        }
        #endregion

        #region HalfCycleRMS

        /// <summary>
        /// Creates the half-cycle RMS accumulator once. Only a summ-up delegate is registered, so
        /// cycle-count updates sent through _updateNumOfCyclesList do not reach it.
        /// </summary>
        public void InitiateHalfCycleRMSCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleRMSCalculation == null)
            {
                _halfCycleRMSCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters delegateSummUp = HalfCycleRMSSummUp;
                _summUpParameterList.Add(delegateSummUp);
            }
            _halfCycleRMSCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Feeds the half-cycle RMS window into one accumulator; the as cast requires a
        /// SignalHalfCycle or the next line throws. When IsEqualSignals is set, only the first
        /// value is used, and it is summed twice.
        /// </summary>
        public void HalfCycleRMSSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycle halfCycles = cycle as SignalHalfCycle;
            double[] values = halfCycles.HalfCycleRMSWindow;
            if (halfCycles.IsEqualSignals)
            {
                _halfCycleRMSCalculation.SummUp(values[0], duration, false, 0);
                _halfCycleRMSCalculation.SummUp(values[0], duration, doCloseSummary, 0);
            }
            else
            {
                // Every value except the last is summed with close set to false. Only the last
                // carries doCloseSummary, so a close happens after the whole window is in. A
                // window [a, b, c] gives SummUp(a, false), SummUp(b, false) and SummUp(c,
                // doCloseSummary). An empty window throws on the last index.
                for (int i = 0; i < values.Length - 1; i++)
                {
                    _halfCycleRMSCalculation.SummUp(values[i], duration, false, 0);
                }
                _halfCycleRMSCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
            }
        }
        #endregion

        #region HalfCycleRMSNonFundamental

        /// <summary>
        /// Same single-creation pattern for the non-fundamental half-cycle RMS. It too registers
        /// only a summ-up delegate.
        /// </summary>
        public void InitiateHalfCycleRMSNonFundamentalCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleRMSNonFundamentalCalculation == null)
            {
                _halfCycleRMSNonFundamentalCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters delegateSummUp = HalfCycleRMSNonFundamentalSummUp;
                _summUpParameterList.Add(delegateSummUp);
            }
            _halfCycleRMSNonFundamentalCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Mirrors HalfCycleRMSSummUp on HalfCycleRMSNonFundamentalWindow. Either the first value
        /// is summed twice, or each value is summed with only the last one closing.
        /// </summary>
        public void HalfCycleRMSNonFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycle halfCycles = cycle as SignalHalfCycle;
            double[] values = halfCycles.HalfCycleRMSNonFundamentalWindow;
            if (halfCycles.IsEqualSignals)
            {
                _halfCycleRMSNonFundamentalCalculation.SummUp(values[0], duration, false, 0);
                _halfCycleRMSNonFundamentalCalculation.SummUp(values[0], duration, doCloseSummary, 0);
            }
            else
            {
                for (int i = 0; i < values.Length - 1; i++)
                {
                    _halfCycleRMSNonFundamentalCalculation.SummUp(values[i], duration, false, 0);
                }
                _halfCycleRMSNonFundamentalCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
            }
        }
        #endregion

        #region HalfCycleRMSFundamental

        /// <summary>
        /// Creates the fundamental half-cycle RMS accumulator once and registers
        /// HalfCycleRMSFundamentalSummUp as its only per-cycle delegate. Later calls only add the
        /// quantity.
        /// </summary>
        public void InitiateHalfCycleRMSFundamentalCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_halfCycleRMSFundamentalCalculation == null)
            {
                _halfCycleRMSFundamentalCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters delegateSummUp = HalfCycleRMSFundamentalSummUp;
                _summUpParameterList.Add(delegateSummUp);
            }
            _halfCycleRMSFundamentalCalculation.AddQuantity(quantity);
        }
        #endregion
    }
}

/*
 * Wires per-cycle accumulators for sequence, unbalance, fundamental-window and harmonic RMS or
 * percentage values into the collection's shared delegate lists. Each Initiate method creates its
 * accumulator the first time it is called. On that first call it also adds a summing method to
 * _summUpParameterList and, in most cases, a cycle-count updater to _updateNumOfCyclesList; every
 * call adds the requested QuantityEnum. The summing methods take one ICycleSignal per cycle, cast
 * it to the concrete signal type that carries the needed values, and pass those values with the
 * duration to the accumulator. The matching Initiate call must come first, because the summing and
 * update methods use their field without a null check.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {
        /// <summary>
        /// The first call builds the accumulator with NumberOfCycles and AvgType and registers both
        /// delegates. Later calls skip construction, so their NumberOfCycles and AvgType are
        /// ignored and only Att is added.
        /// </summary>
        public void InitiatePositiveSequenceCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            // The null check keeps this accumulator's summing and update delegates to a single
            // entry each in the shared lists, however many quantities subscribe. Without it, every
            // extra quantity would add another pair of delegates for the same accumulator.
            if (_positiveSequenceCalculation == null)
            {
                
                _positiveSequenceCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.PositiveSequenceSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.PositiveSequenceUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            _positiveSequenceCalculation.AddQuantity(Att);

        }
        /// <summary>
        /// Cycle must implement ICycleTriple, or the cast throws InvalidCastException. BinaryIndex
        /// is not used and 0 is passed in its place. Calling this before
        /// InitiatePositiveSequenceCalculatedData throws NullReferenceException because the field
        /// is still null.
        /// </summary>
        public void PositiveSequenceSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            _positiveSequenceCalculation.SummUp(((ICycleTriple)Cycle).PositiveSequenceValue, duration, DoCloseSummary, 0);
        }
        /// <summary>
        /// Forwards a new cycle count to the positive-sequence accumulator, so it needs the
        /// initiate call to have run first.
        /// </summary>
        public void PositiveSequenceUpdateNumOfCycles(int numOfCycles)
        {
            _positiveSequenceCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Negative-sequence counterpart of the positive-sequence setup: construction and delegate
        /// registration happen once, and the quantity is added on every call.
        /// </summary>
        public void InitiateNegativeSequenceCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_negativeSequenceCalculation == null)
            {
                _negativeSequenceCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.NegativeSequenceSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.NegativeSequenceUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }

            _negativeSequenceCalculation.AddQuantity(Att);

        }
        /// <summary>
        /// Takes NegativeSequenceValue from an ICycleTriple cycle and passes the close flag through
        /// unchanged, with 0 in place of BinaryIndex.
        /// </summary>
        public void NegativeSequenceSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            _negativeSequenceCalculation.SummUp(((ICycleTriple)Cycle).NegativeSequenceValue, duration, DoCloseSummary, 0);
        }
        public void NegativeSequenceUpdateNumOfCycles(int numOfCycles)
        {
            _negativeSequenceCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Zero-sequence counterpart. After the first call, numberOfCycles and avgType have no
        /// effect.
        /// </summary>
        public void InitiateZeroSequenceCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_zeroSequenceCalculation == null)
            {
                _zeroSequenceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.ZeroSequenceSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.ZeroSequenceUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            _zeroSequenceCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Takes ZeroSequenceValue from an ICycleTriple cycle; as with the other sequence values,
        /// BinaryIndex is replaced by 0.
        /// </summary>
        public void ZeroSequenceSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            _zeroSequenceCalculation.SummUp(((ICycleTriple)Cycle).ZeroSequenceValue, duration, DoCloseSummary, 0);
        }
        public void ZeroSequenceUpdateNumOfCycles(int numOfCycles)
        {
            _zeroSequenceCalculation.UpdateNumOfCycles(numOfCycles);
        }


        /// <summary>
        /// Unbalance counterpart of the sequence setups, with its own accumulator field and
        /// delegate pair.
        /// </summary>
        public void InitiateUnbalanceCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_unbalanceCalculation == null)
            {
                _unbalanceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.UnbalanceSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.UnbalanceUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            _unbalanceCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Takes UnbalanceValue from an ICycleTriple cycle and passes the duration and close flag
        /// straight through.
        /// </summary>
        public void UnbalanceSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            _unbalanceCalculation.SummUp(((ICycleTriple)Cycle).UnbalanceValue, duration, DoCloseSummary, 0);
        }
        public void UnbalanceUpdateNumOfCycles(int numOfCycles)
        {
            _unbalanceCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Zero-unbalance counterpart. Only the first call's NumberOfCycles and AvgType shape the
        /// accumulator.
        /// </summary>
        public void InitiateZeroUnbalanceCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_zeroUnbalanceCalculation == null)
            {

                _zeroUnbalanceCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.ZeroUnbalanceSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.ZeroUnbalanceUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            _zeroUnbalanceCalculation.AddQuantity(Att);
        }
        /// <summary>
        /// Takes ZeroUnbalanceValue from an ICycleTriple cycle, with 0 passed in place of
        /// BinaryIndex.
        /// </summary>
        public void ZeroUnbalanceSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            _zeroUnbalanceCalculation.SummUp(((ICycleTriple)Cycle).ZeroUnbalanceValue, duration, DoCloseSummary, 0);
        }
        public void ZeroUnbalanceUpdateNumOfCycles(int numOfCycles)
        {
            _zeroUnbalanceCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Uses CalculatedDataComplex instead of BaseCalculatedData. Only a summing delegate is
        /// registered here. Nothing goes into _updateNumOfCyclesList for this accumulator, so
        /// cycle-count updates sent through that list do not reach it.
        /// </summary>
        public void InitiateFundamentalCalculatedDataComplex(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            if (_fundamentalComplexCalculation == null)
            {
                _fundamentalComplexCalculation = new CalculatedDataComplex(NumberOfCycles, AvgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.FundamentalComplexSummUp);
                _summUpParameterList.Add(SummUpParameters);
                
            }
            _fundamentalComplexCalculation.AddQuantity(Att);
        }
        /// <summary>
        /// Cycle must be a SignalHalfCycle, or the cast throws. Only its FundamentalWindow and the
        /// duration are passed on. DoCloseSummary and BinaryIndex are not forwarded, so this method
        /// does not close the accumulator itself.
        /// </summary>
        public void FundamentalComplexSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            _fundamentalComplexCalculation.SummUp(((SignalHalfCycle)Cycle).FundamentalWindow, duration);
        }
       


        /// <summary>
        /// Keeps one CalculatedDataHarmonic per harmonic number in a dictionary that is created on
        /// the first call. Each distinct harmonicNumber gets its own accumulator, built with the
        /// numberOfCycles and avgType of the first call that names it. Later calls for that number
        /// only add the quantity.
        /// </summary>
        public void InitiateSingleHRMSCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            if (_calculatedDataHRMSSingle == null)
            {
                _calculatedDataHRMSSingle = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.SingaleHRMSSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.SingleHRMSUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            CalculatedDataHarmonic calc;
            // TryGetValue leaves calc null on a miss. The null test below therefore serves as the
            // "not yet present" check and keeps Add from being called with a duplicate key.
            _calculatedDataHRMSSingle.TryGetValue(harmonicNumber, out calc);
            if (calc == null)
            {
                calc = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataHRMSSingle.Add(harmonicNumber, calc);
            }
            calc.AddQuantity(quantity);

        }
        /// <summary>
        /// The cycle reports two parallel arrays: numbers holds harmonic orders and values holds
        /// the matching readings. A map from each order to its array position lets every subscribed
        /// harmonic find its value with one lookup.
        /// </summary>
        public void SingaleHRMSSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] numbers;
            double[] values;
            ((SignalCycleVirtualChannel)cycle).GetAllHRMSValue(out numbers, out values);
            Dictionary<int, int> subscribedHarmonicsIndex = new Dictionary<int, int>();
            for (int i = 0; i < numbers.Length; i++)
            {
                // Indexer assignment means that if an order repeats, its last position wins.
                // Example: numbers {0,1,3} map 0→0, 1→1, 3→2; a subscribed harmonic 2 finds no
                // entry and is summed as 0.
                subscribedHarmonicsIndex[numbers[i]] = i;
            }
            // Both branches sum in the same way. The closing branch also calls CloseCalculatedData
            // on each accumulator right after that accumulator has received this cycle's value.
            // SummUp always gets false here because closing is done by that explicit call instead.
            if (doCloseSummUP)
            {
               
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataHRMSSingle)
                {
                    double val = 0;
                    int index;
                    if (subscribedHarmonicsIndex.TryGetValue(k.Key, out index))
                    {
                        val = values[index];
                    }
                    // Order 0 goes through SummUpZeroHarmonic; every other order uses SummUp.
                    if (k.Key == 0)
                    {
                        k.Value.SummUpZeroHarmonic(val, duration, false, binaryIndex);
                    }
                    else
                    {
                        k.Value.SummUp(val, duration, false, binaryIndex);
                    }
                    k.Value.CloseCalculatedData();
                }
            }
            else
            {
                // Non-closing path: the same lookup, the same default of 0 for a missing order and
                // the same zero-harmonic split, but the accumulators stay open.
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataHRMSSingle)
                {
                    double val = 0;
                    int index;
                    if (subscribedHarmonicsIndex.TryGetValue(k.Key, out index))
                    {
                        val = values[index];
                    }

                    if (k.Key == 0)
                    {
                        k.Value.SummUpZeroHarmonic(val, duration, false, binaryIndex);
                    }
                    else
                    {
                        k.Value.SummUp(val, duration, false, binaryIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Iterates the live dictionary, so harmonics subscribed after the delegate was registered
        /// also receive the new cycle count.
        /// </summary>
        public void SingleHRMSUpdateNumOfCycles(int numOfCycles)
        {
            foreach (CalculatedDataHarmonic cdh in _calculatedDataHRMSSingle.Values)
            {
                cdh.UpdateNumOfCycles(numOfCycles);
            }
        }


        /// <summary>
        /// One CalculatedDataAllHarmonic, sized by NUM_OF_DIFUALT_HARMONICS_CYCLE, serves every
        /// quantity; later calls only add the quantity.
        /// </summary>
        public void InitiateAllHRMSCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataHRMSAll == null)
            {
                _calculatedDataHRMSAll = new CalculatedDataAllHarmonic(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.AllHRMSSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.AllHRMSUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            _calculatedDataHRMSAll.AddQuantity(quantity);


        }


        /// <summary>
        /// First pass: walks HarmonicsInCollection. An order the cycle reports takes its value and
        /// is removed from the map; an order it does not report gets 0. Second pass: sums the
        /// orders still left in the map. Example: collection {1,2}, cycle numbers {1,5}. Order 1
        /// gets its value, 2 gets 0, and then 5 is summed with its value.
        /// </summary>
        public void AllHRMSSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] numbers;
            double[] values;

            ((SignalCycleVirtualChannel)cycle).GetAllHRMSValue(out numbers, out values);
            Dictionary<int, int> subscribedHarmonicsIndex = new Dictionary<int, int>();
            for (int i = 0; i < numbers.Length; i++)
            {

                subscribedHarmonicsIndex[numbers[i]] = i;
            }
            //compute all yhe subscribre index
            foreach (int k in _calculatedDataHRMSAll.HarmonicsInCollection)
            {
                double value; ;
                int index;

                if (subscribedHarmonicsIndex.TryGetValue(k, out index))
                {
                    value = values[index];
                    // Removing the matched order keeps the second loop from summing it again. The
                    // removal does not disturb this foreach, which iterates HarmonicsInCollection
                    // rather than this map.
                    subscribedHarmonicsIndex.Remove(k);
                }
                else
                {
                    value = 0;

                }
                if (k == 0)
                {
                    // Order 0 goes to SummUpZero without a harmonic number; all other orders go to
                    // SummUp with their number.
                    _calculatedDataHRMSAll.SummUpZero(value, duration);
                }
                else
                {
                    _calculatedDataHRMSAll.SummUp(k, value, duration);
                }
            }


            //compute the other (not subscribed) indexes
            foreach (KeyValuePair<int, int> other in subscribedHarmonicsIndex)
            {

                // These positions came from the cycle's own numbers array, so they index values
                // directly.
                double val = values[other.Value];
                if (other.Key == 0)
                {
                    _calculatedDataHRMSAll.SummUpZero(val, duration);
                }
                else
                {
                    _calculatedDataHRMSAll.SummUp(other.Key, val, duration);
                }
            }

            // Duration is added once per cycle, after all the per-harmonic sums. Closing comes
            // last so that it follows this cycle's values and duration.
            _calculatedDataHRMSAll.AddDuration(duration);
            if(doCloseSummUP)
            {
                _calculatedDataHRMSAll.CloseCalculatedData();
            }


        }




        /// <summary>
        /// Forwards the cycle count to the shared all-harmonics accumulator; it needs
        /// InitiateAllHRMSCalculatedData to have run.
        /// </summary>
        public void AllHRMSUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataHRMSAll.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Same per-harmonic dictionary pattern as the single RMS setup, but it uses its own
        /// dictionary and registers the subgroup summing and update delegates.
        /// </summary>
        public void InitiateSingleHRMSSubGroupCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            if (_calculatedDataSingleHRMSSubGroup == null)
            {
                _calculatedDataSingleHRMSSubGroup = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.SingleHRMSSubGroupSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.SingleHRMSSubGroupUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            CalculatedDataHarmonic calc;
            _calculatedDataSingleHRMSSubGroup.TryGetValue(harmonicNumber, out calc);
            if (calc == null)
            {
                calc = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataSingleHRMSSubGroup.Add(harmonicNumber, calc);
            }
            calc.AddQuantity(quantity);
        }
        /// <summary>
        /// Reads SubGroupHRMSAll from a SignalClassABase cycle and has no array of order numbers to
        /// search. Order k sits at values[k-1], so harmonic 3 reads values[2]. A subscribed order
        /// of 0, or one past the array length, throws IndexOutOfRangeException. There is no
        /// zero-harmonic path.
        /// </summary>
        public void SingleHRMSSubGroupSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            double[] values = ((SignalClassABase)cycle).SubGroupHRMSAll;
            if (doCloseSummUP)
            {
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataSingleHRMSSubGroup)
                {
                    int index = k.Key - 1;  //because for subgroup we dont have index 0 int the array

                    k.Value.SummUp(values[index], duration, false, binaryIndex);
                    k.Value.CloseCalculatedData();
                }
            }
            else
            {
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataSingleHRMSSubGroup)
                {
                    int index = k.Key - 1;  //because for subgroup we dont have index 0 int the array

                    k.Value.SummUp(values[index], duration, false, binaryIndex);
                }
            }
        }
        /// <summary>
        /// Sends the cycle count to every subgroup per-harmonic accumulator in the live dictionary.
        /// </summary>
        public void SingleHRMSSubGroupUpdateNumOfCycles(int numOfCycles)
        {
            foreach (CalculatedDataHarmonic cdh in _calculatedDataSingleHRMSSubGroup.Values)
            {
                cdh.UpdateNumOfCycles(numOfCycles);
            }
        }


        /// <summary>
        /// Sized by NUM_OF_DEFULT_HARMONICS_CLASS_A rather than the cycle-based default, and shared
        /// by every quantity requested through this method.
        /// </summary>
        public void InitiateAllHRMSSubGroupCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataHRMSAllSubGroup == null)
            {
                _calculatedDataHRMSAllSubGroup = new CalculatedDataAllHarmonic(NUM_OF_DEFULT_HARMONICS_CLASS_A, numberOfCycles, avgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.AllHRMSSubGroupSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.AllHRMSSubGroupUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);

            }
            _calculatedDataHRMSAllSubGroup.AddQuantity(quantity);
        }


        /// <summary>
        /// Sums every element of SubGroupHRMSAll as order i+1 (values[0] becomes harmonic 1). The
        /// array length, not HarmonicsInCollection, decides which orders are summed. Duration is
        /// added once afterwards, and the accumulator is closed only if requested.
        /// </summary>
        public void AllHRMSSubGroupSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            double[] values = ((SignalClassABase)cycle).SubGroupHRMSAll;
            for (int i = 0; i < values.Length; i++)
            {
                int index = i + 1;
                _calculatedDataHRMSAllSubGroup.SummUp(index, values[i], duration);
            }
            _calculatedDataHRMSAllSubGroup.AddDuration(duration);
            if (doCloseSummUP)
            {
                _calculatedDataHRMSAllSubGroup.CloseCalculatedData();
            }
        }
        /// <summary>
        /// Forwards the cycle count to the shared subgroup all-harmonics accumulator.
        /// </summary>
        public void AllHRMSSubGroupUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataHRMSAllSubGroup.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Group counterpart of the subgroup per-harmonic setup, with a separate dictionary and
        /// delegate pair.
        /// </summary>
        public void InitiateCalculatedDataSingleHRMS_Group(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            if (_calculatedDataSingleHRMSGroup == null)
            {
                _calculatedDataSingleHRMSGroup = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.SingleHRMSGroupSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.SingleHRMSGroupUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }

            CalculatedDataHarmonic calc;
            _calculatedDataSingleHRMSGroup.TryGetValue(harmonicNumber, out calc);
            if (calc == null)
            {
                calc = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataSingleHRMSGroup.Add(harmonicNumber, calc);
            }
            calc.AddQuantity(quantity);
        }
        /// <summary>
        /// Reads HarmonicGroup with the same offset: harmonic 5 reads values[4]. An order of 0, or
        /// one past the array length, throws IndexOutOfRangeException.
        /// </summary>
        public void SingleHRMSGroupSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            double[] values = ((SignalClassABase)cycle).HarmonicGroup;
            if (doCloseSummUP)
            {
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataSingleHRMSGroup)
                {
                    int index = k.Key - 1;  //because for subgroup we dont have index 0 int the array

                    k.Value.SummUp(values[index], duration, false, binaryIndex);
                    k.Value.CloseCalculatedData();
                }
            }
            else
            {
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataSingleHRMSGroup)
                {
                    int index = k.Key - 1;  //because for subgroup we dont have index 0 int the array

                    k.Value.SummUp(values[index], duration, false, binaryIndex);
                }
            }
        }
        /// <summary>
        /// Sends the cycle count to every group per-harmonic accumulator in the live dictionary.
        /// </summary>
        public void SingleHRMSGroupUpdateNumOfCycles(int numOfCycles)
        {
            foreach (CalculatedDataHarmonic cdh in _calculatedDataSingleHRMSGroup.Values)
            {
                cdh.UpdateNumOfCycles(numOfCycles);
            }
        }

        /// <summary>
        /// One group accumulator, sized by NUM_OF_DEFULT_HARMONICS_CLASS_A, is shared by every
        /// subscribed attribute.
        /// </summary>
        public void InitiateCalculatedDataAllHRMS_Group(int numberOfCycles, QuantityEnum attribute, AvgCalculationType avgType)
        {
            if (_calculatedDataHRMSAllGroup == null)
            {
                _calculatedDataHRMSAllGroup = new CalculatedDataAllHarmonic(NUM_OF_DEFULT_HARMONICS_CLASS_A, numberOfCycles, avgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.AllRMSHarmonicsGroupSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.AllHRMSGroupUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            _calculatedDataHRMSAllGroup.AddQuantity(attribute);

        }
        /// <summary>
        /// Reads GroupHarmonicRMSAll, a different property from the HarmonicGroup used by
        /// SingleHRMSGroupSummUp. Each element is summed as order i+1, then the duration is added
        /// once, then the accumulator is closed if requested.
        /// </summary>
        public void AllRMSHarmonicsGroupSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            double[] values = ((SignalClassABase)Cycle).GroupHarmonicRMSAll;
            for (int i = 0; i < values.Length; i++)
            {
                int index = i + 1;
                _calculatedDataHRMSAllGroup.SummUp(index, values[i], duration);
            }
            _calculatedDataHRMSAllGroup.AddDuration(duration);
            if (DoCloseSummary)
            {
                _calculatedDataHRMSAllGroup.CloseCalculatedData();
            }
        }
        /// <summary>
        /// Forwards the cycle count to the shared group all-harmonics accumulator.
        /// </summary>
        public void AllHRMSGroupUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataHRMSAllGroup.UpdateNumOfCycles(numOfCycles);
        }



        /// <summary>
        /// Percentage counterpart of the single-harmonic setup, with its own dictionary. Each
        /// harmonic number's accumulator keeps the numberOfCycles and avgType of the first call
        /// that names that number.
        /// </summary>
        public void InitiateSingleHRMSPercentageCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            if (_calculatedDataHRMSPercentageSingle == null)
            {
                _calculatedDataHRMSPercentageSingle = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.SingleHRMSPercentageSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.SingleHRMSPrecentageUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            CalculatedDataHarmonic calc;
            _calculatedDataHRMSPercentageSingle.TryGetValue(harmonicNumber, out calc);
            if (calc == null)
            {
                calc = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataHRMSPercentageSingle.Add(harmonicNumber, calc);
            }
            calc.AddQuantity(quantity);

        }
        /// <summary>
        /// Same flow as SingaleHRMSSummUp, but the values come from GetAllHRMSPercentageValue. A
        /// subscribed order that the cycle does not report is summed as 0, and order 0 uses
        /// SummUpZeroHarmonic.
        /// </summary>
        public void SingleHRMSPercentageSummUp(ICycleSignal cycle, double duration, bool doCloseSummUP, int binaryIndex)
        {
            int[] numbers;
            double[] values;
            ((SignalCycleVirtualChannel)cycle).GetAllHRMSPercentageValue(out numbers, out values);
            Dictionary<int, int> subscribedHarmonicsIndex = new Dictionary<int, int>();
            for (int i = 0; i < numbers.Length; i++)
            {
                subscribedHarmonicsIndex[numbers[i]] = i;
            }
            // The closing branch closes each accumulator only after this cycle's value has been
            // passed to it.
            if (doCloseSummUP)
            {
               
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataHRMSPercentageSingle)
                {
                    double val = 0;
                    int index;
                    if (subscribedHarmonicsIndex.TryGetValue(k.Key, out index))
                    {
                        val = values[index];
                    }
                    if (k.Key == 0)
                    {
                        k.Value.SummUpZeroHarmonic(val, duration, false, binaryIndex);
                    }
                    else
                    {
                        k.Value.SummUp(val, duration, false, binaryIndex);
                    }
                    k.Value.CloseCalculatedData();
                }
            }
            else
            {
                foreach (KeyValuePair<int, CalculatedDataHarmonic> k in _calculatedDataHRMSPercentageSingle)
                {
                    double val = 0;
                    int index;
                    if (subscribedHarmonicsIndex.TryGetValue(k.Key, out index))
                    {
                        val = values[index];
                    }

                    if (k.Key == 0)
                    {
                        k.Value.SummUpZeroHarmonic(val, duration, false, binaryIndex);
                    }
                    else
                    {
                        k.Value.SummUp(val, duration, false, binaryIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Sends the cycle count to every per-harmonic percentage accumulator in the live
        /// dictionary.
        /// </summary>
        public void SingleHRMSPrecentageUpdateNumOfCycles(int numOfCycles)
        {
            foreach (CalculatedDataHarmonic cdh in _calculatedDataHRMSPercentageSingle.Values)
            {
                cdh.UpdateNumOfCycles(numOfCycles);
            }
        }



        /// <summary>
        /// One shared percentage accumulator, sized by NUM_OF_DIFUALT_HARMONICS_CYCLE like its RMS
        /// counterpart.
        /// </summary>
        public void InitiateAllHRMSPercentageCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataHRMSPercentageAll == null)
            {
                _calculatedDataHRMSPercentageAll = new CalculatedDataAllHarmonic(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType);
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.AllHarmonicsRMSPercentageSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.AllHRMSPercentageUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            _calculatedDataHRMSPercentageAll.AddQuantity(quantity);
        }
        /// <summary>
        /// Same two-pass scheme as AllHRMSSummUp, applied to percentage values. Orders in
        /// HarmonicsInCollection get their value or 0, and orders reported only by the cycle are
        /// summed afterwards.
        /// </summary>
        public void AllHarmonicsRMSPercentageSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            int[] numbers;
            double[] values;

            ((SignalCycleVirtualChannel)Cycle).GetAllHRMSPercentageValue(out numbers, out values);
            Dictionary<int, int> subscribedHarmonicsIndex = new Dictionary<int, int>();
            for (int i = 0; i < numbers.Length; i++)
            {

                subscribedHarmonicsIndex[numbers[i]] = i;
            }
            //compute all yhe subscribre index
            foreach (int k in _calculatedDataHRMSPercentageAll.HarmonicsInCollection)
            {
                double value; ;
                int index;

                if (subscribedHarmonicsIndex.TryGetValue(k, out index))
                {
                    value = values[index];
                    // Removing the matched order keeps the loop over the remaining map entries
                    // from adding its value a second time.
                    subscribedHarmonicsIndex.Remove(k);
                }
                else
                {
                    value = 0;

                }
                if (k == 0)
                {
                    _calculatedDataHRMSPercentageAll.SummUpZero(value, duration);
                }
                else
                {
                    _calculatedDataHRMSPercentageAll.SummUp(k, value, duration);
                }
            }


            //compute the other (not subscribed) indexes
            foreach (KeyValuePair<int, int> other in subscribedHarmonicsIndex)
            {

                double val = values[other.Value];
                if (other.Key == 0)
                {
                    _calculatedDataHRMSPercentageAll.SummUpZero(val, duration);
                }
                else
                {
                    _calculatedDataHRMSPercentageAll.SummUp(other.Key, val, duration);
                }
            }

            // The duration is counted once per cycle, whatever the number of harmonics summed
            // above.
            _calculatedDataHRMSPercentageAll.AddDuration(duration);
            if (DoCloseSummary)
            {
                _calculatedDataHRMSPercentageAll.CloseCalculatedData();
            }
        }
        /// <summary>
        /// Forwards the cycle count to the shared percentage all-harmonics accumulator.
        /// </summary>
        public void AllHRMSPercentageUpdateNumOfCycles(int numOfCycles)
        {
            _calculatedDataHRMSPercentageAll.UpdateNumOfCycles(numOfCycles);
        }



        /// <summary>
        /// Percentage subgroup setup. It follows the same once-only dictionary and delegate
        /// registration as the other per-harmonic setups and adds the quantity to the accumulator
        /// for harmonicNumber.
        /// </summary>
        public void InitiateSingleHRMSPercentageSubGroupCalculatedData(int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            if (_calculatedDataSingleHRMSPercentageSubGroup == null)
            {
                _calculatedDataSingleHRMSPercentageSubGroup = new Dictionary<int, CalculatedDataHarmonic>();
                delegate_SummUpParameters SummUpParameters = new delegate_SummUpParameters(this.SingleHRMSPercentageSubGroupSummUp);
                _summUpParameterList.Add(SummUpParameters);
                delegate_UpdateNumOfCycles UpdateCycle = new delegate_UpdateNumOfCycles(this.SingleHRMSPrecentageSubGroupUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(UpdateCycle);
            }
            CalculatedDataHarmonic calc;
            _calculatedDataSingleHRMSPercentageSubGroup.TryGetValue(harmonicNumber, out calc);
            if (calc == null)
            {
                calc = new CalculatedDataHarmonic(numberOfCycles, avgType);
                _calculatedDataSingleHRMSPercentageSubGroup.Add(harmonicNumber, calc);
            }
            calc.AddQuantity(quantity);
        }


    }
}

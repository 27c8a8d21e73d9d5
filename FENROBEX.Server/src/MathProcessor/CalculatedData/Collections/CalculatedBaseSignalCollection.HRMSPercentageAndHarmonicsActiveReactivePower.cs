/*
 * Per-cycle accumulators for harmonic RMS percentages (sub-group and group, for chosen harmonics
 * or all of them) and for per-harmonic active, reactive and apparent power. Each Initiate method
 * creates its storage on the first call and adds its summing method and its cycle-count method to
 * _summUpParameterList and _updateNumOfCyclesList. Later calls only add another quantity to that
 * storage. Callers then run the stored delegates: each summing method reads one cycle's values
 * from an ICycleSignal and passes them to CalculatedDataHarmonic or CalculatedDataAllHarmonic,
 * then closes the period when the close flag is set. A summing method must not run before its
 * matching Initiate call, because it reads the field that call assigns.
 */
#region Using Derectives

using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
 

#endregion Using Derectives

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
  public partial class CalculatedBaseSignalCollection
  {
    #region Public Methods

    #region Single HRMS Percentage SubGroup

    /// <summary>
    /// Adds one cycle's sub-group harmonic RMS percentage to each tracked harmonic in
    /// _calculatedDataSingleHRMSPercentageSubGroup, keyed by harmonic number. The cast means the
    /// cycle must be a SignalClassABase, or an InvalidCastException is thrown.
    /// </summary>
    public void SingleHRMSPercentageSubGroupSummUp(ICycleSignal cycle, double duration, Boolean doCloseSummUp, int binaryIndex)
    {
      double[] HRMSPrecentage_Arr = ((SignalClassABase)cycle).SubGroupHarmonicRMSPercentageAll;

      // Both branches add the same values. The close branch also closes each accumulator right
      // after adding this cycle, so the last cycle is counted in the closed period.
      if (doCloseSummUp)
      {
        foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataSingleHRMSPercentageSubGroup)
        {
          // Harmonic numbers start at 1 and the array starts at 0, so harmonic 1 reads index 0 and
          // harmonic 5 reads index 4. Every key must be between 1 and the array length, or the
          // read is out of range.
          int keyInHRMS_Arr = item.Key - 1;
          // SummUp gets false as its close argument, and closing is done by the explicit
          // CloseCalculatedData call below.
          item.Value.SummUp(HRMSPrecentage_Arr[keyInHRMS_Arr], duration, false, binaryIndex);
          item.Value.CloseCalculatedData();
        }
      }
      else
      {
        foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataSingleHRMSPercentageSubGroup)
        {
          int keyInHRMS_Arr = item.Key - 1;
          item.Value.SummUp(HRMSPrecentage_Arr[keyInHRMS_Arr], duration, false, binaryIndex);
        }
      }
    }

    /// <summary>
    /// Passes the new cycle count to every per-harmonic accumulator of the single sub-group
    /// collection.
    /// </summary>
    public void SingleHRMSPrecentageSubGroupUpdateNumOfCycles(int numOfCycles)
    {
      foreach (var item in _calculatedDataSingleHRMSPercentageSubGroup.Values)
      {
        item.UpdateNumOfCycles(numOfCycles);
      }
    }


    #endregion Single HRMS Percentage SubGroup


    #region All RMS Percentage Harmonics Sub Group

    /// <summary>
    /// Creates the all-harmonics sub-group accumulator once, sized by
    /// NUM_OF_DEFULT_HARMONICS_CLASS_A. Later calls reuse it, so numberOfCycles and avgType from
    /// those calls are ignored and only their quantity is added.
    /// </summary>
    public void InitiateAllRMSPercentageHarmonicsSubGroupCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
    {
      if (this._calculatedDataAllHRMSPercentageSubGroup == null)
      {
        this._calculatedDataAllHRMSPercentageSubGroup = new CalculatedDataAllHarmonic(NUM_OF_DEFULT_HARMONICS_CLASS_A, numberOfCycles, avgType);

        // The delegates are added only inside the null check, so each is registered once however
        // many quantities are added. Each cycle then runs one summing pass for all of them.
        delegate_SummUpParameters summUpDelegate = AllRMSPercentageHarmonicsSubGroupSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = AllHRMSPercentageSubGroupUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
      }
      // Runs on every call, including the first, so the quantity that triggered creation is also
      // recorded.
      this._calculatedDataAllHRMSPercentageSubGroup.AddQuantity(quantity);
    }

    /// <summary>
    /// Adds one cycle's sub-group harmonic RMS percentages for every array element, then the cycle
    /// duration once, then closes the period if requested.
    /// </summary>
    public void AllRMSPercentageHarmonicsSubGroupSummUp(ICycleSignal Cycle, double duration, Boolean DoCloseSummary, int BinaryIndex)
    {
      double[] HRMSPrecentage_Arr = ((SignalClassABase)Cycle).SubGroupHarmonicRMSPercentageAll;
      for (int i = 0; i < HRMSPrecentage_Arr.Length; i++)
      {
        // Index i is sent as harmonic i + 1; a 50-element array covers harmonics 1 to 50.
        int HarmonicNumber = i + 1;
        this._calculatedDataAllHRMSPercentageSubGroup.SummUp(HarmonicNumber, HRMSPrecentage_Arr[i], duration);
      }
      // The duration is added once per cycle, after all harmonics, not once per harmonic.
      this._calculatedDataAllHRMSPercentageSubGroup.AddDuration(duration);
      if (DoCloseSummary)
      {
        this._calculatedDataAllHRMSPercentageSubGroup.CloseCalculatedData();
      }
    }

    /// <summary>
    /// Passes the cycle count to the single all-harmonics sub-group accumulator. It is registered
    /// only after that field is assigned.
    /// </summary>
    public void AllHRMSPercentageSubGroupUpdateNumOfCycles(int numOfCycles)
    {
      this._calculatedDataAllHRMSPercentageSubGroup.UpdateNumOfCycles(numOfCycles);
    }



    #endregion All RMS Percentage Harmonics Sub Group

    #region Singale RMS Percentage Harmonic Group

    /// <summary>
    /// Registers one harmonic number of the group RMS percentage. The dictionary and both delegates
    /// are created on the first call. Each harmonic number gets its own accumulator the first time
    /// it is seen. For example, calls for harmonics 3, 5 and 3 create two accumulators, and the
    /// second call for 3 only adds its quantity.
    /// </summary>
    public void InitiateSingaleRMSPercentageHarmonicGroupCalculatedData(int NumberOfCycles,
                                                                        QuantityEnum Att,
                                                                        int HarmonicNumber,
                                                                        AvgCalculationType AvgType)
    {
      CalculatedDataHarmonic calculatedDataPerHarmonic;


      if (_calculatedDataSingleHRMSPercentageGroup == null)
      {
        this._calculatedDataSingleHRMSPercentageGroup = new Dictionary<int, CalculatedDataHarmonic>();
        delegate_SummUpParameters summUpDelegate = SingaleRMSPercentageHarmonicsGroupSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = SingleHRMSPrecentageGroupUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
      }

      // TryGetValue leaves the out value null when the key is missing, and that null triggers
      // creation below. A repeat harmonic keeps the numberOfCycles and avgType it was created
      // with.
      this._calculatedDataSingleHRMSPercentageGroup.TryGetValue(HarmonicNumber, out calculatedDataPerHarmonic);
      if (calculatedDataPerHarmonic == null)
      {
        calculatedDataPerHarmonic = new CalculatedDataHarmonic(NumberOfCycles, AvgType);
        this._calculatedDataSingleHRMSPercentageGroup.Add(HarmonicNumber, calculatedDataPerHarmonic);
      }

      calculatedDataPerHarmonic.AddQuantity(Att);

    }

    /// <summary>
    /// Works like the sub-group version but reads GroupHarmonicRMSPercentageAll. Keys are mapped to
    /// index key - 1, and each accumulator is closed right after its last value when doCloseSummUP
    /// is set.
    /// </summary>
    public void SingaleRMSPercentageHarmonicsGroupSummUp(ICycleSignal cycle, double duration, Boolean doCloseSummUP, int binaryIndex)
    {
      double[] HRMSPrecentage_Arr = ((SignalClassABase)cycle).GroupHarmonicRMSPercentageAll;

      if (doCloseSummUP)
      {
        foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataSingleHRMSPercentageGroup)
        {
          int keyInHRMS_Arr = item.Key - 1;
          item.Value.SummUp(HRMSPrecentage_Arr[keyInHRMS_Arr], duration, false, binaryIndex);
          item.Value.CloseCalculatedData();
        }
      }
      else
      {
        foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataSingleHRMSPercentageGroup)
        {
          int keyInHRMS_Arr = item.Key - 1;
          item.Value.SummUp(HRMSPrecentage_Arr[keyInHRMS_Arr], duration, false, binaryIndex);
        }
      }
    }

    /// <summary>
    /// Passes the new cycle count to every per-harmonic accumulator of the group collection.
    /// </summary>
    public void SingleHRMSPrecentageGroupUpdateNumOfCycles(int numOfCycles)
    {
      foreach (var item in _calculatedDataSingleHRMSPercentageGroup.Values)
      {
        item.UpdateNumOfCycles(numOfCycles);
      }
    }


    #endregion Singale RMS Percentage Harmonic Group

    #region All RMS Percentage Harmonics Group

    /// <summary>
    /// Creates the all-harmonics group accumulator and registers its delegates on the first call
    /// only. Every call adds its quantity.
    /// </summary>
    public void InitiateCalculatedDataAllRMSPercentageHarmonicsGroup(int numberOfCycles,
                                                                     QuantityEnum quantity,
                                                                     AvgCalculationType avgType)
    {
      if (this._calculatedDataAllHRMSPercentageGroup == null)
      {
        this._calculatedDataAllHRMSPercentageGroup = new CalculatedDataAllHarmonic(NUM_OF_DEFULT_HARMONICS_CLASS_A, numberOfCycles, avgType);

        delegate_SummUpParameters summUpDelegate = AllRMSPercentageHarmonicsGroupSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = AllHRMSPercentageGroupUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
      }

      this._calculatedDataAllHRMSPercentageGroup.AddQuantity(quantity);

    }

    /// <summary>
    /// Adds every group harmonic RMS percentage as harmonic i + 1. The duration is added once per
    /// cycle, and the period is closed only when doCloseSummary is true.
    /// </summary>
    public void AllRMSPercentageHarmonicsGroupSummUp(ICycleSignal cycle, double duration, Boolean doCloseSummary, int binaryIndex)
    {
      double[] HRMSPrecentage_Arr = ((SignalClassABase)cycle).GroupHarmonicRMSPercentageAll;
      for (int i = 0; i < HRMSPrecentage_Arr.Length; i++)
      {
        int HarmonicNumber = i + 1;
        this._calculatedDataAllHRMSPercentageGroup.SummUp(HarmonicNumber, HRMSPrecentage_Arr[i], duration);
      }
      this._calculatedDataAllHRMSPercentageGroup.AddDuration(duration);
      if (doCloseSummary)
      {
        this._calculatedDataAllHRMSPercentageGroup.CloseCalculatedData();
      }
    }

    public void AllHRMSPercentageGroupUpdateNumOfCycles(int numOfCycles)
    {
      this._calculatedDataAllHRMSPercentageGroup.UpdateNumOfCycles(numOfCycles);
    }


    #endregion All RMS Percentage Harmonics Group

    #region Single Harmonics Active Power

    /// <summary>
    /// Registers one harmonic number for per-harmonic active power, the same way as the RMS
    /// percentage group. It creates the dictionary and delegates once and one accumulator per
    /// distinct harmonic number.
    /// </summary>
    public void InitiateSingleHarmonicsActivePowerCalculatedData(int numberOfCycles, QuantityEnum quantity,
                                                                 int harmonicNumber, AvgCalculationType avgType)
    {
      CalculatedDataHarmonic calculatedDataPerHarmonic;


      if (_calculatedDataActivePowerSingleHarmonics == null)
      {
        this._calculatedDataActivePowerSingleHarmonics = new Dictionary<int, CalculatedDataHarmonic>();
        delegate_SummUpParameters summUpDelegate = SingleHarmonicsActivePowerSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = SingleHarmonicsActivePowerUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
      }

      this._calculatedDataActivePowerSingleHarmonics.TryGetValue(harmonicNumber, out calculatedDataPerHarmonic);
      if (calculatedDataPerHarmonic == null)
      {
        calculatedDataPerHarmonic = new CalculatedDataHarmonic(numberOfCycles, avgType);
        this._calculatedDataActivePowerSingleHarmonics.Add(harmonicNumber, calculatedDataPerHarmonic);
      }

      calculatedDataPerHarmonic.AddQuantity(quantity);
    }

    /// <summary>
    /// Handles two signal kinds. A SignalCyclePower gives one active power value per harmonic. A
    /// SignalHalfCyclePower gives an array of values per harmonic. Any other signal type is ignored
    /// and adds nothing.
    /// </summary>
    public void SingleHarmonicsActivePowerSummUp(ICycleSignal cycle, double duration, Boolean doCloseSummUP, int binaryIndex)
    {
      int[] harmonicsArray;
      // Maps a harmonic number to its position in the signal's arrays. If a harmonic number
      // appears twice in the list, the later index wins.
      Dictionary<int, int> harmonicsActivePowerHelper = new Dictionary<int, int>();

      SignalCyclePower cyclePowerSignale = cycle as SignalCyclePower;
      if (cyclePowerSignale != null)
      {


        double[] powerMeasurementArray;
        // The harmonic list and the power values come back as parallel arrays: harmonicsArray[i]
        // is the harmonic whose power is powerMeasurementArray[i].
        cyclePowerSignale.GetAllHarmonicsActivePowerValue(out harmonicsArray, out powerMeasurementArray);
        for (int i = 0; i < harmonicsArray.Length; i++)
        {
          harmonicsActivePowerHelper[harmonicsArray[i]] = i;
        }

        if (doCloseSummUP)
        {
          foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataActivePowerSingleHarmonics)
          {
            // A tracked harmonic missing from this cycle's list still gets a value of 0, so every
            // accumulator receives one value per cycle.
            double harmonicPowerValue = 0;
            int indexInMeasurementArray;
            if (harmonicsActivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
            {
              harmonicPowerValue = powerMeasurementArray[indexInMeasurementArray];
            }
            item.Value.SummUp(harmonicPowerValue, duration, false, binaryIndex);
            item.Value.CloseCalculatedData();
          }
        }
        else
        {
          foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataActivePowerSingleHarmonics)
          {
            double harmonicPowerValue = 0;
            int indexInMeasurementArray;
            if (harmonicsActivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
            {
              harmonicPowerValue = powerMeasurementArray[indexInMeasurementArray];
            }

            item.Value.SummUp(harmonicPowerValue, duration, false, binaryIndex);
          }
        }
      }
      else
      {
        SignalHalfCyclePower halfCyclePowerSignal = cycle as SignalHalfCyclePower;
        if (halfCyclePowerSignal != null)
        {
          // HarmonicList gives the harmonic numbers. ActivePowerPerHarmonicValue gives, for each
          // list position, an array of values that are all added in turn.
          harmonicsArray = halfCyclePowerSignal.HarmonicsStruct.HarmonicList;
          double[][] activePowerPerHarmonicValueArray = halfCyclePowerSignal.ActivePowerPerHarmonicValue;
          Boolean isEqualSignals = halfCyclePowerSignal.IsEqualSignals;

          for (int i = 0; i < harmonicsArray.Length; i++)
          {
            harmonicsActivePowerHelper[harmonicsArray[i]] = i;
          }

          if (doCloseSummUP)
          {
            foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataActivePowerSingleHarmonics)
            {
              int indexInMeasurementArray;
              // In the half-cycle path a tracked harmonic missing from the list receives no value
              // at all. When closing, it is still closed.
              if (harmonicsActivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
              {
                // When IsEqualSignals is set, only element 0 is read, and it is added twice so the
                // accumulator still gets two values for the cycle.
                if (isEqualSignals)
                {
                  item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, false, binaryIndex);
                  item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, false, binaryIndex);

                }
                else
                {
                  // All elements except the last are added in the loop and the last is added after
                  // it, so every element is added once. For [a, b], the loop adds a and the line
                  // below adds b. The inner array must hold at least one value, because index
                  // Length - 1 is read.
                  for (int iM = 0; iM < (activePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1); iM++)
                  {
                    item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][iM], duration, false, binaryIndex);
                  }
                  item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][activePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1],
                                    duration,
                                    false,
                                    binaryIndex);

                }
              }

              // Each tracked harmonic is closed, whether or not it was in this cycle's list.
              item.Value.CloseCalculatedData();

            }
          }
          else
          {
            foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataActivePowerSingleHarmonics)
            {
              int indexInMeasurementArray;
              if (harmonicsActivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
              {
                if (isEqualSignals)
                {
                  item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, false, binaryIndex);
                  // This branch runs only when doCloseSummUP is false, so the flag passed here is
                  // false.
                  item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, doCloseSummUP, binaryIndex);

                }
                else
                {
                  for (int iM = 0; iM < (activePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1); iM++)
                  {
                    item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][iM], duration, false, binaryIndex);
                  }
                  item.Value.SummUp(activePowerPerHarmonicValueArray[indexInMeasurementArray][activePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1],
                                    duration,
                                    false,
                                    binaryIndex);

                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Passes the new cycle count to every per-harmonic active power accumulator.
    /// </summary>
    public void SingleHarmonicsActivePowerUpdateNumOfCycles(int numOfCycles)
    {
      foreach (var item in _calculatedDataActivePowerSingleHarmonics.Values)
      {
        item.UpdateNumOfCycles(numOfCycles);
      }
    }

    #endregion Single Harmonics Active Power

    #region All Harmonics Active Power

    /// <summary>
    /// Creates the all-harmonics active power accumulator, sized by NUM_OF_DIFUALT_HARMONICS_CYCLE,
    /// and registers its delegates on the first call. Every call adds its quantity.
    /// </summary>
    public void InitiateAllHarmonicsActivePowerCalculatedData(int numberOfCycles,
                                                              QuantityEnum quantity,
                                                              AvgCalculationType avgType)
    {
      if (this._calculatedDataActivePowerAllHarmonics == null)
      {
        this._calculatedDataActivePowerAllHarmonics = new CalculatedDataAllHarmonic(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType);
        delegate_SummUpParameters summUpDelegate = AllHarmonicsActivePowerSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = AllHarmonicsActivePowerUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);

      }

      this._calculatedDataActivePowerAllHarmonics.AddQuantity(quantity);

    }

    /// <summary>
    /// Adds active power for every harmonic in two passes. The first pass covers each harmonic
    /// already in HarmonicsInCollection, using 0 when this cycle lacks it. The second pass covers
    /// harmonics in this cycle that the first pass did not use. The duration is then added once and
    /// the period is closed if requested.
    /// </summary>
    public void AllHarmonicsActivePowerSummUp(ICycleSignal cycle, double duration, Boolean doCloseSummary, int binaryIndex)
    {
      int[] harmonicsArray;
      Dictionary<int, int> harmonicsActivePowerHelper = new Dictionary<int, int>();

      SignalCyclePower cyclePowerSignale = cycle as SignalCyclePower;
      if (cyclePowerSignale != null)
      {



        double[] powerMeasurementArray;
        cyclePowerSignale.GetAllHarmonicsActivePowerValue(out harmonicsArray, out powerMeasurementArray);
        for (int i = 0; i < harmonicsArray.Length; i++)
        {
          harmonicsActivePowerHelper[harmonicsArray[i]] = i;
        }

        // For a collection holding {1, 3} and a cycle list {1, 2}: harmonic 1 gets its value,
        // harmonic 3 gets 0, and harmonic 2 is left for the second pass.
        foreach (int harmonicInCollection in this._calculatedDataActivePowerAllHarmonics.HarmonicsInCollection)
        {
          double harmonicPowerValue;
          int indexInMeasurementArray;
          if (harmonicsActivePowerHelper.TryGetValue(harmonicInCollection, out indexInMeasurementArray))
          {
            harmonicPowerValue = powerMeasurementArray[indexInMeasurementArray];
            // Removing the matched harmonic leaves only harmonics not yet summed, so the second
            // pass adds none of them twice.
            harmonicsActivePowerHelper.Remove(harmonicInCollection);
          }
          else
          {
            harmonicPowerValue = 0;
          }

          this._calculatedDataActivePowerAllHarmonics.SummUp(harmonicInCollection, harmonicPowerValue, duration);
        }

        // Only harmonics that appear in this cycle but were not in HarmonicsInCollection remain
        // here. Each is passed to SummUp under its own harmonic number.
        foreach (KeyValuePair<int, int> item in harmonicsActivePowerHelper)
        {
          double harmonicPowerValue = powerMeasurementArray[item.Value];
          this._calculatedDataActivePowerAllHarmonics.SummUp(item.Key, harmonicPowerValue, duration);
        }
        // Runs after both passes, so the duration is counted once per cycle however many harmonics
        // were summed.
        this._calculatedDataActivePowerAllHarmonics.AddDuration(duration);

        if (doCloseSummary)
        {
          this._calculatedDataActivePowerAllHarmonics.CloseCalculatedData();
        }

      }
      else
      {
        // The half-cycle path uses the same two passes, but each harmonic supplies one value
        // (element 0) or all values of its array, depending on IsEqualSignals.
        SignalHalfCyclePower halfCyclePowerSignal = cycle as SignalHalfCyclePower;
        if (halfCyclePowerSignal != null)
        {

          harmonicsArray = halfCyclePowerSignal.HarmonicsStruct.HarmonicList;
          double[][] activePowerPerHarmonicValueArray = halfCyclePowerSignal.ActivePowerPerHarmonicValue;
          Boolean isEqualSignals = halfCyclePowerSignal.IsEqualSignals;

          for (int i = 0; i < harmonicsArray.Length; i++)
          {
            harmonicsActivePowerHelper[harmonicsArray[i]] = i;
          }

          foreach (int harmonicInCollection in this._calculatedDataActivePowerAllHarmonics.HarmonicsInCollection)
          {
            // With equal signals only element 0 is added, once, and a harmonic missing from the
            // cycle gets a single 0.
            if (isEqualSignals)
            {
              double activePower;
              int indexHarmonic;
              if (harmonicsActivePowerHelper.TryGetValue(harmonicInCollection, out indexHarmonic))
              {
                activePower = activePowerPerHarmonicValueArray[indexHarmonic][0];
                harmonicsActivePowerHelper.Remove(harmonicInCollection);
              }
              else
              {
                activePower = 0;
              }

              this._calculatedDataActivePowerAllHarmonics.SummUp(harmonicInCollection, activePower, duration);

            }
            else
            {
              double[] activePowerArray;
              int indexHarmonic;
              if (harmonicsActivePowerHelper.TryGetValue(harmonicInCollection, out indexHarmonic))
              {
                activePowerArray = activePowerPerHarmonicValueArray[indexHarmonic];
                harmonicsActivePowerHelper.Remove(harmonicInCollection);
              }
              else
              {
                // A missing harmonic gets two zeros, giving the same number of values as a
                // two-element half-cycle array.
                activePowerArray = new double[] { 0.0, 0.0 };
              }

              // Adds elements 0 to Length - 2 here and the last element below, so every element of
              // the array is added once.
              for (int iM = 0; iM < (activePowerArray.Length - 1); iM++)
              {
                this._calculatedDataActivePowerAllHarmonics.SummUp(harmonicInCollection, activePowerArray[iM], duration);
              }

              this._calculatedDataActivePowerAllHarmonics.SummUp(harmonicInCollection, activePowerArray[activePowerArray.Length - 1], duration);
            }


          }

          // Second pass over the harmonics not matched above. It uses the same choice between
          // element 0 only and every element.
          if (isEqualSignals)
          {
            foreach (var item in harmonicsActivePowerHelper)
            {
              this._calculatedDataActivePowerAllHarmonics.SummUp(item.Key, activePowerPerHarmonicValueArray[item.Value][0], duration);
            }
          }
          else
          {
            foreach (var item in harmonicsActivePowerHelper)
            {
              double[] activePowerArray = activePowerPerHarmonicValueArray[item.Value];
              for (int iM = 0; iM < (activePowerArray.Length - 1); iM++)
              {
                this._calculatedDataActivePowerAllHarmonics.SummUp(item.Key, activePowerArray[iM], duration);
              }

              this._calculatedDataActivePowerAllHarmonics.SummUp(item.Key, activePowerArray[activePowerArray.Length - 1], duration);

            }
          }

          // Added once, after both passes, and before the optional close.
          this._calculatedDataActivePowerAllHarmonics.AddDuration(duration);
          if (doCloseSummary)
          {
            this._calculatedDataActivePowerAllHarmonics.CloseCalculatedData();
          }
        }
      }
    }

    /// <summary>
    /// Passes the cycle count to the all-harmonics active power accumulator.
    /// </summary>
    public void AllHarmonicsActivePowerUpdateNumOfCycles(int numOfCycles)
    {
      this._calculatedDataActivePowerAllHarmonics.UpdateNumOfCycles(numOfCycles);
    }

    #endregion All Harmonics Active Power

    #region Single Harmonics Reactive Power

    /// <summary>
    /// Registers one harmonic number for per-harmonic reactive power. The dictionary and its two
    /// delegates are created on the first call, and each distinct harmonic number gets one
    /// accumulator.
    /// </summary>
    public void InitiateSingleHarmonicsReactivePowerCalculatedData(int numberOfCycles, QuantityEnum quantity,
                                                                   int harmonicNumber, AvgCalculationType avgType)
    {
      CalculatedDataHarmonic calculatedDataPerHarmonic;


      if (_calculatedDataReactivePowerSingleHarmonics == null)
      {
        this._calculatedDataReactivePowerSingleHarmonics = new Dictionary<int, CalculatedDataHarmonic>();
        delegate_SummUpParameters summUpDelegate = SingleHarmonicsReactivePowerSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = SingleHarmonicsReactivePowerUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
      }

      this._calculatedDataReactivePowerSingleHarmonics.TryGetValue(harmonicNumber, out calculatedDataPerHarmonic);
      if (calculatedDataPerHarmonic == null)
      {
        calculatedDataPerHarmonic = new CalculatedDataHarmonic(numberOfCycles, avgType);
        this._calculatedDataReactivePowerSingleHarmonics.Add(harmonicNumber, calculatedDataPerHarmonic);
      }

      calculatedDataPerHarmonic.AddQuantity(quantity);

    }

    /// <summary>
    /// Mirrors SingleHarmonicsActivePowerSummUp, but reads reactive power:
    /// GetAllHarmonicsReactivePowerValue for a full cycle and ReactivePowerPerHarmonicValue for
    /// half cycles. Other signal types add nothing.
    /// </summary>
    public void SingleHarmonicsReactivePowerSummUp(ICycleSignal cycle, double duration, Boolean doCloseSummUP, int binaryIndex)
    {
      int[] harmonicsArray;
      Dictionary<int, int> harmonicsReactivePowerHelper = new Dictionary<int, int>();

      SignalCyclePower cyclePowerSignale = cycle as SignalCyclePower;
      if (cyclePowerSignale != null)
      {


        double[] powerMeasurementArray;
        cyclePowerSignale.GetAllHarmonicsReactivePowerValue(out harmonicsArray, out powerMeasurementArray);
        for (int i = 0; i < harmonicsArray.Length; i++)
        {
          harmonicsReactivePowerHelper[harmonicsArray[i]] = i;
        }

        if (doCloseSummUP)
        {
          foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataReactivePowerSingleHarmonics)
          {
            // A tracked harmonic absent from this cycle's list gets 0, so each accumulator
            // receives one value per full cycle.
            double harmonicPowerValue = 0;
            int indexInMeasurementArray;
            if (harmonicsReactivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
            {
              harmonicPowerValue = powerMeasurementArray[indexInMeasurementArray];
            }
            // This cycle's value is added before the close, so it belongs to the closing period.
            item.Value.SummUp(harmonicPowerValue, duration, false, binaryIndex);
            item.Value.CloseCalculatedData();
          }
        }
        else
        {
          foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataReactivePowerSingleHarmonics)
          {
            double harmonicPowerValue = 0;
            int indexInMeasurementArray;
            if (harmonicsReactivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
            {
              harmonicPowerValue = powerMeasurementArray[indexInMeasurementArray];
            }

            item.Value.SummUp(harmonicPowerValue, duration, false, binaryIndex);
          }
        }
      }
      else
      {
        SignalHalfCyclePower halfCyclePowerSignal = cycle as SignalHalfCyclePower;
        if (halfCyclePowerSignal != null)
        {
          // The harmonic numbers in HarmonicList give the positions in
          // ReactivePowerPerHarmonicValue, which holds an array of values per harmonic.
          harmonicsArray = halfCyclePowerSignal.HarmonicsStruct.HarmonicList;
          double[][] reactivePowerPerHarmonicValueArray = halfCyclePowerSignal.ReactivePowerPerHarmonicValue;
          Boolean isEqualSignals = halfCyclePowerSignal.IsEqualSignals;

          for (int i = 0; i < harmonicsArray.Length; i++)
          {
            harmonicsReactivePowerHelper[harmonicsArray[i]] = i;
          }

          if (doCloseSummUP)
          {
            foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataReactivePowerSingleHarmonics)
            {
              int indexInMeasurementArray;
              if (harmonicsReactivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
              {
                if (isEqualSignals)
                {
                  // With equal signals, element 0 is added twice to stand for both values of the
                  // cycle.
                  item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, false, binaryIndex);
                  item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, false, binaryIndex);

                }
                else
                {
                  // Adds every element except the last, and the statement below adds the last one,
                  // so each element is added once. Empty inner arrays are not allowed because
                  // index Length - 1 is read.
                  for (int iM = 0; iM < (reactivePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1); iM++)
                  {
                    item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][iM], duration, false, binaryIndex);
                  }
                  item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][reactivePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1],
                                    duration,
                                    false,
                                    binaryIndex);

                }
              }

              // Every tracked harmonic is closed, including those missing from this cycle, which
              // received no value.
              item.Value.CloseCalculatedData();

            }
          }
          else
          {
            foreach (KeyValuePair<int, CalculatedDataHarmonic> item in this._calculatedDataReactivePowerSingleHarmonics)
            {
              int indexInMeasurementArray;
              if (harmonicsReactivePowerHelper.TryGetValue(item.Key, out indexInMeasurementArray))
              {
                if (isEqualSignals)
                {
                  item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, false, binaryIndex);
                  // doCloseSummUP is false in this branch, so no close is asked for here.
                  item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][0], duration, doCloseSummUP, binaryIndex);

                }
                else
                {
                  for (int iM = 0; iM < (reactivePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1); iM++)
                  {
                    item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][iM], duration, false, binaryIndex);
                  }
                  item.Value.SummUp(reactivePowerPerHarmonicValueArray[indexInMeasurementArray][reactivePowerPerHarmonicValueArray[indexInMeasurementArray].Length - 1],
                                    duration,
                                    false,
                                    binaryIndex);

                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Passes the new cycle count to every per-harmonic reactive power accumulator.
    /// </summary>
    public void SingleHarmonicsReactivePowerUpdateNumOfCycles(int numOfCycles)
    {
      foreach (var item in _calculatedDataReactivePowerSingleHarmonics.Values)
      {
        item.UpdateNumOfCycles(numOfCycles);
      }
    }
    #endregion Single Harmonics Reactive Power

    #region All Harmonics Reactive Power

    /// <summary>
    /// Creates the all-harmonics reactive power accumulator with NUM_OF_DIFUALT_HARMONICS_CYCLE and
    /// registers its delegates once. Each call adds its quantity.
    /// </summary>
    public void InitiateAllHarmonicsReactivePowerCalculatedData(int numberOfCycles,
                                                                QuantityEnum quantity,
                                                                AvgCalculationType avgType)
    {
      if (this._calculatedDataReactivePowerAllHarmonics == null)
      {
        this._calculatedDataReactivePowerAllHarmonics = new CalculatedDataAllHarmonic(NUM_OF_DIFUALT_HARMONICS_CYCLE, numberOfCycles, avgType);
        delegate_SummUpParameters summUpDelegate = AllHarmonicsReactivePowerSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = AllHarmonicsReactivePowerUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
      }

      this._calculatedDataReactivePowerAllHarmonics.AddQuantity(quantity);

    }

    /// <summary>
    /// The reactive-power counterpart of AllHarmonicsActivePowerSummUp. It first sums the harmonics
    /// already in HarmonicsInCollection, using 0 when one is absent. It then sums the harmonics
    /// seen only in this cycle, adds the duration once, and closes if asked.
    /// </summary>
    public void AllHarmonicsReactivePowerSummUp(ICycleSignal cycle, double duration, Boolean doCloseSummary, int binaryIndex)
    {
      int[] harmonicsArray;
      Dictionary<int, int> harmonicsReactivePowerHelper = new Dictionary<int, int>();

      SignalCyclePower cyclePowerSignale = cycle as SignalCyclePower;
      if (cyclePowerSignale != null)
      {



        double[] powerMeasurementArray;
        cyclePowerSignale.GetAllHarmonicsReactivePowerValue(out harmonicsArray, out powerMeasurementArray);
        for (int i = 0; i < harmonicsArray.Length; i++)
        {
          harmonicsReactivePowerHelper[harmonicsArray[i]] = i;
        }

        foreach (int harmonicInCollection in this._calculatedDataReactivePowerAllHarmonics.HarmonicsInCollection)
        {
          double harmonicPowerValue;
          int indexInMeasurementArray;
          // A matched harmonic is removed from the helper so the second pass skips it.
          if (harmonicsReactivePowerHelper.TryGetValue(harmonicInCollection, out indexInMeasurementArray))
          {
            harmonicPowerValue = powerMeasurementArray[indexInMeasurementArray];
            harmonicsReactivePowerHelper.Remove(harmonicInCollection);
          }
          else
          {
            harmonicPowerValue = 0;
          }

          this._calculatedDataReactivePowerAllHarmonics.SummUp(harmonicInCollection, harmonicPowerValue, duration);
        }

        // Only harmonics that were not in HarmonicsInCollection remain. Each is summed under its
        // own number.
        foreach (KeyValuePair<int, int> item in harmonicsReactivePowerHelper)
        {
          double harmonicPowerValue = powerMeasurementArray[item.Value];
          this._calculatedDataReactivePowerAllHarmonics.SummUp(item.Key, harmonicPowerValue, duration);
        }
        this._calculatedDataReactivePowerAllHarmonics.AddDuration(duration);

        if (doCloseSummary)
        {
          this._calculatedDataReactivePowerAllHarmonics.CloseCalculatedData();
        }

      }
      else
      {
        // Half-cycle reactive power: each harmonic supplies element 0 only, or every element of
        // its array, depending on IsEqualSignals.
        SignalHalfCyclePower halfCyclePowerSignal = cycle as SignalHalfCyclePower;
        if (halfCyclePowerSignal != null)
        {

          harmonicsArray = halfCyclePowerSignal.HarmonicsStruct.HarmonicList;
          double[][] reactivePowerPerHarmonicValueArray = halfCyclePowerSignal.ReactivePowerPerHarmonicValue;
          Boolean isEqualSignals = halfCyclePowerSignal.IsEqualSignals;

          for (int i = 0; i < harmonicsArray.Length; i++)
          {
            harmonicsReactivePowerHelper[harmonicsArray[i]] = i;
          }

          foreach (int harmonicInCollection in this._calculatedDataReactivePowerAllHarmonics.HarmonicsInCollection)
          {
            if (isEqualSignals)
            {
              double reactivePower;
              int indexHarmonic;
              if (harmonicsReactivePowerHelper.TryGetValue(harmonicInCollection, out indexHarmonic))
              {
                // With equal signals only element 0 is summed, once, and a missing harmonic gets
                // one 0.
                reactivePower = reactivePowerPerHarmonicValueArray[indexHarmonic][0];
                harmonicsReactivePowerHelper.Remove(harmonicInCollection);
              }
              else
              {
                reactivePower = 0;
              }

              this._calculatedDataReactivePowerAllHarmonics.SummUp(harmonicInCollection, reactivePower, duration);

            }
            else
            {
              double[] reactivePowerArray;
              int indexHarmonic;
              if (harmonicsReactivePowerHelper.TryGetValue(harmonicInCollection, out indexHarmonic))
              {
                reactivePowerArray = reactivePowerPerHarmonicValueArray[indexHarmonic];
                harmonicsReactivePowerHelper.Remove(harmonicInCollection);
              }
              else
              {
                // Two zeros keep a missing harmonic's count of values the same as a two-element
                // half-cycle array.
                reactivePowerArray = new double[] { 0.0, 0.0 };
              }

              // The loop sums elements up to Length - 2 and the next line sums the last, so each
              // element is summed once.
              for (int iM = 0; iM < (reactivePowerArray.Length - 1); iM++)
              {
                this._calculatedDataReactivePowerAllHarmonics.SummUp(harmonicInCollection, reactivePowerArray[iM], duration);
              }

              this._calculatedDataReactivePowerAllHarmonics.SummUp(harmonicInCollection, reactivePowerArray[reactivePowerArray.Length - 1], duration);
            }


          }

          // Second pass over harmonics that were not already in the collection, using the same
          // element choice as the first pass.
          if (isEqualSignals)
          {
            foreach (var item in harmonicsReactivePowerHelper)
            {
              this._calculatedDataReactivePowerAllHarmonics.SummUp(item.Key, reactivePowerPerHarmonicValueArray[item.Value][0], duration);
            }
          }
          else
          {
            foreach (var item in harmonicsReactivePowerHelper)
            {
              double[] reactivePowerArray = reactivePowerPerHarmonicValueArray[item.Value];
              for (int iM = 0; iM < (reactivePowerArray.Length - 1); iM++)
              {
                this._calculatedDataReactivePowerAllHarmonics.SummUp(item.Key, reactivePowerArray[iM], duration);
              }

              this._calculatedDataReactivePowerAllHarmonics.SummUp(item.Key, reactivePowerArray[reactivePowerArray.Length - 1], duration);

            }
          }

          // The duration is added once for the cycle, after every harmonic value.
          this._calculatedDataReactivePowerAllHarmonics.AddDuration(duration);
          if (doCloseSummary)
          {
            this._calculatedDataReactivePowerAllHarmonics.CloseCalculatedData();
          }
        }
      }
    }

    /// <summary>
    /// Passes the cycle count to the all-harmonics reactive power accumulator.
    /// </summary>
    public void AllHarmonicsReactivePowerUpdateNumOfCycles(int numOfCycles)
    {
      this._calculatedDataReactivePowerAllHarmonics.UpdateNumOfCycles(numOfCycles);
    }

    #endregion All Harmonics Reactive Power

    #region Single Harmonics Appearant Power

    /// <summary>
    /// Registers one harmonic number for per-harmonic apparent power. On the first call it creates
    /// the dictionary and registers SingleHarmonicsApparentPowerSummUp and
    /// SingleHarmonicsApparentPowerUpdateNumOfCycles.
    /// </summary>
    public void InitiateSingleHarmonicsApparentPowerCalculatedData(int numberOfCycles, QuantityEnum quantity,
                                                                   int harmonicNumber, AvgCalculationType avgType)
    {
      CalculatedDataHarmonic calculatedDataPerHarmonic;


      if (_calculatedDataApparentPowerSingleHarmonics == null)
      {
        this._calculatedDataApparentPowerSingleHarmonics = new Dictionary<int, CalculatedDataHarmonic>();
        delegate_SummUpParameters summUpDelegate = SingleHarmonicsApparentPowerSummUp;
        this._summUpParameterList.Add(summUpDelegate);
        delegate_UpdateNumOfCycles updateNumOfCyclesDelegate = SingleHarmonicsApparentPowerUpdateNumOfCycles;
        this._updateNumOfCyclesList.Add(updateNumOfCyclesDelegate);
      }

      // A missing key leaves the out value null, which creates the harmonic's accumulator. Later
      // calls for the same harmonic keep its original numberOfCycles and avgType and only add the
      // quantity.
      this._calculatedDataApparentPowerSingleHarmonics.TryGetValue(harmonicNumber, out calculatedDataPerHarmonic);
      if (calculatedDataPerHarmonic == null)
      {
        calculatedDataPerHarmonic = new CalculatedDataHarmonic(numberOfCycles, avgType);
        this._calculatedDataApparentPowerSingleHarmonics.Add(harmonicNumber, calculatedDataPerHarmonic);
      }

      calculatedDataPerHarmonic.AddQuantity(quantity);

    }
    #endregion Single Harmonics Appearant Power

    #endregion Public Methods

  }
}

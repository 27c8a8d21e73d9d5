/*
 * Prepares K-factor, crest factor, THD, THDOdd and THDEven calculations for one signal, choosing a
 * path from the parameter's CalcultionBase. A typical branch reads its inputs from the
 * BuildParameterFunctionContainer and sets a Do flag on the per-signal settings in
 * CalculatedParametersCollections. It then asks SignalsCycle or the group collection to initiate a
 * calculation and stores the returned calculation object in TempCalculatedParameters under the
 * parameter. The half-cycle, per-cycle and 200 ms paths can also raise ref flags that tell the
 * caller which time intervals to build; the 3 s and 10 min paths raise none. Any other base throws
 * NotSupportedException.
 */
#region | using |

using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Enums;

#endregion

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        /// <summary>
        /// Registers a K-factor calculation for the container's parameter and signal. The cycle
        /// count arrives by value, so the half-cycle adjustment below changes only this call's
        /// copy. The ref booleans act as outputs that every builder here only ever sets to true, so
        /// a flag raised by one call is not cleared by another.
        /// </summary>
        private static void BuildKFactorParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            // All five builders unpack the container the same way. parameter supplies Quantity,
            // AvgType, Group and the calculation base, and tempCalculatedParameters is the map the
            // result is stored in.
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;
            var calculation = parameter.CalcultionBase;

            // Each case matches one time base, and the per-signal settings object differs by case:
            // HalfCycleSingleParameters for BHCYC, SimpleVirtualParameters for BCYC, and
            // ClassAParametersPerSignal for the three Class A bases.
            switch (calculation)
            {
                #region HalfCycle
                case CalculationBase.BHCYC:
                    // When the last cycle of the previous data object is carried into this one,
                    // one more cycle takes part in the half-cycle window. Example: 10 cycles plus
                    // a carried cycle gives 11.
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // Two half-cycles per cycle, less one, gives the number of half-cycle values
                    // requested. Traced: 11 cycles give 21 and 10 cycles without a carried cycle
                    // give 19. A count of 0 with no carried cycle gives -1, which is passed on
                    // unchanged.
                    var numberOfSamples = sumNumberCycles * 2 - 1;    //asking for one second less of samples to include with the sums will be one second

                    //need to build calculation through time interval 
                    isHalfCycleTimeIntervalNeeded = true;
                    // The lookup by signalID expects settings for this signal to exist already.
                    // The same entry is written by the crest factor, THD, THDOdd and THDEven
                    // half-cycle builders, so several half-cycle flags can accumulate on it.
                    var signalParameters = calculateParametersCollections.HalfCycleSingleParameters[signalID];
                    signalParameters.DoHalfCycleKFactor = true;
                    // Samples per waveform cycle are taken from the data object on every
                    // half-cycle build, replacing any value set earlier on this signal's entry.
                    signalParameters.NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    // IncludeDCInRMS is only ever switched on by these builders, never off. Once
                    // any half-cycle parameter of this signal asks for DC, the shared entry keeps
                    // the setting.
                    if (functionParametersContainer.IsIncludeDCInCalc)
                    {
                        signalParameters.IncludeDCInRMS = true;
                    }
                    // The half-cycle count, not the cycle count, sizes this calculation, together
                    // with the parameter's quantity and averaging type. The result is stored keyed
                    // by the parameter.
                    var calcKFactorSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcHalfCycleKFactor(signalID, numberOfSamples, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcKFactorSignalCollection.HalfCycleKFactorCalculation);
                    break;
                #endregion
                #region cycle
                // The per-cycle path needs the cycle-by-cycle time interval. It passes
                // sumNumberCycles as received, with no carried-cycle adjustment and no doubling.
                case CalculationBase.BCYC:
                    isCBCTimeIntervalNeeded = true;
                    var signalSimpleVirtualParameters = calculateParametersCollections.SimpleVirtualParameters[signalID];

                    signalSimpleVirtualParameters.DoKFactor = true;
                    var calcSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcKFactor(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcSignalCollection.KFactorCalculation);
                    break;
                #endregion
                #region 200ms
                // InitCollectionsBeforeCalculations is indexed by the parameter, so the data
                // object needs an entry for it. When that entry is true, this case does nothing:
                // no Do flag is set, no calculation is stored, and isGroupTimeIntervalNeeded is
                // left as passed.
                case CalculationBase.ClassA200Msec:
                    if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        var signalClassAParameters = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                        signalClassAParameters.DoKFactor = true;
                        // The group collection, not SignalsCycle, initiates the 200 ms
                        // calculation, using the same signal ID and unadjusted cycle count.
                        var calcGroupSignalCollection = groupCollection.InitiateCalculatedDataKFactor(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcGroupSignalCollection.KFactorCalculation);

                        isGroupTimeIntervalNeeded = true;
                    }
                    break;
                #endregion
                #region 3Sec
                // The 3 s case runs without the InitCollectionsBeforeCalculations check and leaves
                // every ref flag unchanged.
                case CalculationBase.ClassA3Sec:
                    var signalClassAParameters3Sec = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters3Sec.DoKFactor = true;
                    var calcCrestFactorSignalCollection3Sec =
                        groupCollection.InitiateAggregation3SecKFactor(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection3Sec.CalculatedDataKFactor3SecAggregation);
                    break;
                #endregion
                #region 10minute
                // Works like the 3 s case but initiates the 10 min aggregation. All three Class A
                // cases write DoKFactor on the same ClassAParametersPerSignal entry.
                case CalculationBase.ClassA10Min:
                    var signalClassAParameters10min = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters10min.DoKFactor = true;
                    var calcCrestFactorSignalCollection10Min =
                        groupCollection.InitiateAggregation10MinKFactor(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection10Min.CalculatedDataKFactor10MinAggregation);
                    break;
                #endregion
                // Any base without a case here throws NotSupportedException, with a message naming
                // the base and the parameter's group.
                default:
                    throw new System.NotSupportedException($"Not supported type of CalculationBase of {parameter.CalcultionBase}for the group: {parameter.Group}");
            }
        }

        /// <summary>
        /// Registers a crest factor calculation. It follows the same per-base steps as
        /// BuildKFactorParameter, including the Do flag, the interval flag and storage, but writes
        /// the crest factor flags and calculation objects.
        /// </summary>
        private static void BuildCrestFactorParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;
            var calculation = parameter.CalcultionBase;

            switch (calculation)
            {
                #region HalfCycle
                // The same carried-cycle rule applies here: with the previous object's last cycle,
                // 5 cycles become 6.
                case CalculationBase.BHCYC:
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // 6 cycles give 6 * 2 - 1 = 11 half-cycle values; without the carried cycle, 5
                    // cycles give 9.
                    var numberOfSamples = sumNumberCycles * 2 - 1;    //asking for one second less of samples to include with the sums will be one second

                    //need to build calculation through time interval 
                    isHalfCycleTimeIntervalNeeded = true;
                    // DoHalfCycleCrestFactor goes on the same per-signal half-cycle entry that the
                    // K-factor and THD builders use.
                    var signalParameters = calculateParametersCollections.HalfCycleSingleParameters[signalID];
                    signalParameters.DoHalfCycleCrestFactor = true;
                    signalParameters.NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    // The entry holds one IncludeDCInRMS value shared by all the half-cycle
                    // builders here, so a request from any of them sets it for the whole entry.
                    if (functionParametersContainer.IsIncludeDCInCalc)
                    {
                        signalParameters.IncludeDCInRMS = true;
                    }
                    var calcSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcHalfCycleCrestFactor(signalID, numberOfSamples, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcSignalCollection.HalfCycleCrestFactorCalculation);
                    break;
                #endregion
                #region cycle
                // The cycle-by-cycle path sets DoCrestFactor on SimpleVirtualParameters and sizes
                // the calculation by the unadjusted cycle count.
                case CalculationBase.BCYC:
                    isCBCTimeIntervalNeeded = true;
                    var signalSimpleVirtualParameters = calculateParametersCollections.SimpleVirtualParameters[signalID];

                    signalSimpleVirtualParameters.DoCrestFactor = true;
                    var calcCrestFactorSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcCrestFactor(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection.CrestFactorCalculation);
                    break;
                #endregion
                #region 200ms
                case CalculationBase.ClassA200Msec:
                    // If InitCollectionsBeforeCalculations is true for this parameter, the 200 ms
                    // crest factor is skipped entirely and isGroupTimeIntervalNeeded is left
                    // untouched.
                    if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        var signalClassAParameters = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                        signalClassAParameters.DoCrestFactor = true;

                        //calculate only grouped data and not signal (if they are needed it will calculate them).
                        var calcGroupCrestFactorSignalCollection = groupCollection.InitiateCalculatedDataCrestFactor(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcGroupCrestFactorSignalCollection.CrestFactorCalculation);

                        // The group interval flag is raised only inside the guarded block, after
                        // the calculation has been stored.
                        isGroupTimeIntervalNeeded = true;
                    }
                    break;
                #endregion
                #region 3Sec
                // The 3 s crest factor aggregation has no guard and raises no interval flag,
                // unlike the 200 ms case.
                case CalculationBase.ClassA3Sec:
                    var signalClassAParameters3Sec = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters3Sec.DoCrestFactor = true;

                    var calcCrestFactorSignalCollection3Sec = groupCollection.InitiateAggregation3SecCrestFactor(
                        signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection3Sec.CalculatedDataCrestFactor3SecAggregation);
                    break;
                #endregion
                #region 10minute
                // The 10 min crest factor aggregation is initiated with the same arguments as the
                // 3 s one.
                case CalculationBase.ClassA10Min:
                    var signalClassAParameters10min = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters10min.DoCrestFactor = true;

                    var calcCrestFactorSignalCollection10Min =
                                    groupCollection.InitiateAggregation10MinCrestFactor(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection10Min.CalculatedDataCrestFactor10MinAggregation);
                    break;
                #endregion
                // Unsupported bases end the build with NotSupportedException.
                default:
                    throw new System.NotSupportedException($"Not supported type of CalculationBase of {parameter.CalcultionBase}for the group: {parameter.Group}");
            }
        }

        /// <summary>
        /// Registers a THD calculation, using the same per-base pattern as the K-factor and crest
        /// factor builders.
        /// </summary>
        private static void BuildTHDParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;
            var calculation = parameter.CalcultionBase;

            switch (calculation)
            {
                #region HalfCycle
                // The carried cycle widens the half-cycle window by two values, because the count
                // below is doubled: 8 cycles give 15 values and 9 cycles give 17.
                case CalculationBase.BHCYC:
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    var numberOfSamples = sumNumberCycles * 2 - 1;    //asking for one second less of samples to include with the sums will be one second

                    //need to build calculation through time interval 
                    isHalfCycleTimeIntervalNeeded = true;
                    // DoHalfCycleTHD is added to any half-cycle flags that other builders have
                    // already set on this signal's entry.
                    var signalParameters = calculateParametersCollections.HalfCycleSingleParameters[signalID];
                    signalParameters.DoHalfCycleTHD = true;
                    signalParameters.NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    if (functionParametersContainer.IsIncludeDCInCalc)
                    {
                        signalParameters.IncludeDCInRMS = true;
                    }
                    // Half-cycle THD is initiated on SignalsCycle with the half-cycle count rather
                    // than the cycle count.
                    var calcKFactorSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcHalfCycleTHD(signalID, numberOfSamples, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcKFactorSignalCollection.HalfCycleTHDCalculation);
                    break;
                #endregion
                #region cycle
                case CalculationBase.BCYC:
                    // Per-cycle THD uses SimpleVirtualParameters and the unadjusted cycle count.
                    var signalSimpleVirtualParameters = calculateParametersCollections.SimpleVirtualParameters[signalID];

                    signalSimpleVirtualParameters.DoTHD = true;
                    isCBCTimeIntervalNeeded = true; //due to maximums
                    var calcSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcTHD(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcSignalCollection.THDCalculation);
                    break;
                #endregion
                #region 200ms
                case CalculationBase.ClassA200Msec:
                    // This is guarded exactly like the K-factor 200 ms case: when
                    // InitCollectionsBeforeCalculations is true for this parameter, nothing is
                    // initiated or stored.
                    if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        var signalClassAParameters = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                        signalClassAParameters.DoTHD = true;
                        var calcGroupSignalCollection = groupCollection.InitiateCalculatedDataTHD(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcGroupSignalCollection.THDCalculation);

                        isGroupTimeIntervalNeeded = true;
                    }
                    break;
                #endregion
                #region 3Sec
                // The 3 s THD aggregation stores the CalculatedDataTHD3SecAggregation property of
                // the group collection's result.
                case CalculationBase.ClassA3Sec:
                    var signalClassAParameters3Sec = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters3Sec.DoTHD = true;
                    var calcCrestFactorSignalCollection3Sec =
                        groupCollection.InitiateAggregation3SecTHD(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection3Sec.CalculatedDataTHD3SecAggregation);
                    break;
                #endregion
                #region 10minute
                // The 10 min THD aggregation has the same shape as the 3 s case.
                case CalculationBase.ClassA10Min:
                    var signalClassAParameters10min = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters10min.DoTHD = true;
                    var calcCrestFactorSignalCollection10Min =
                        groupCollection.InitiateAggregation10MinTHD(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection10Min.CalculatedDataTHD10MinAggregation);
                    break;
                #endregion
                // Unsupported bases throw, with the base and group in the message.
                default:
                    throw new System.NotSupportedException($"Not supported type of CalculationBase of {parameter.CalcultionBase}for the group: {parameter.Group}");
            }
        }

        /// <summary>
        /// Registers a THDOdd calculation. Its half-cycle, per-cycle and aggregation cases match
        /// BuildTHDParameter, but its 200 ms case guards only the Do flag.
        /// </summary>
        private static void BuildTHDOddParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;
            var calculation = parameter.CalcultionBase;

            switch (calculation)
            {
                #region HalfCycle
                case CalculationBase.BHCYC:
                    // The carried cycle adds one to the local count only; the caller's
                    // sumNumberCycles is untouched because it is passed by value.
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // Example: 50 cycles give 99 half-cycle values, and 51 cycles with a carried
                    // cycle give 101.
                    var numberOfSamples = sumNumberCycles * 2 - 1;    //asking for one second less of samples to include with the sums will be one second

                    //need to build calculation through time interval 
                    isHalfCycleTimeIntervalNeeded = true;
                    // DoHalfCycleTHDOdd is set on the shared half-cycle entry for this signal.
                    var signalParameters = calculateParametersCollections.HalfCycleSingleParameters[signalID];
                    signalParameters.DoHalfCycleTHDOdd = true;
                    signalParameters.NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    if (functionParametersContainer.IsIncludeDCInCalc)
                    {
                        signalParameters.IncludeDCInRMS = true;
                    }
                    var calcKFactorSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcHalfCycleTHDOdd(signalID, numberOfSamples, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcKFactorSignalCollection.HalfCycleTHDOddCalculation);
                    break;
                #endregion
                #region cycle
                // Per-cycle THDOdd follows the per-cycle THD steps, with its own flag and
                // calculation.
                case CalculationBase.BCYC:
                    var signalSimpleVirtualParameters = calculateParametersCollections.SimpleVirtualParameters[signalID];

                    signalSimpleVirtualParameters.DoTHDOdd = true;
                    isCBCTimeIntervalNeeded = true; //due to maximums
                    var calcSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcTHDOdd(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcSignalCollection.THDOddCalculation);
                    break;
                #endregion
                #region 200ms
                case CalculationBase.ClassA200Msec:
                    // Unlike the K-factor, crest factor and THD builders, this raises the group
                    // interval flag before the guard. The calculation below is initiated and
                    // stored whether or not InitCollectionsBeforeCalculations is true; the guard
                    // only decides whether DoTHDOdd is set.
                    isGroupTimeIntervalNeeded = true;
                    if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        var signalClassAParameters = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                        signalClassAParameters.DoTHDOdd = true;
                    }
                    // This runs on every 200 ms THDOdd build, so TempCalculatedParameters receives
                    // an entry for this parameter in this case regardless of the guard.
                    var calcGroupSignalCollection = groupCollection.InitiateCalculatedDataTHDOdd(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcGroupSignalCollection.THDOddCalculation);
                    break;
                #endregion
                #region 3Sec
                // The 3 s THDOdd aggregation has no guard and raises no interval flag.
                case CalculationBase.ClassA3Sec:
                    var signalClassAParameters3Sec = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters3Sec.DoTHDOdd = true;
                    var calcCrestFactorSignalCollection3Sec =
                        groupCollection.InitiateAggregation3SecTHDOdd(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection3Sec.CalculatedDataTHDOdd3SecAggregation);
                    break;
                #endregion
                #region 10minute
                // The 10 min THDOdd aggregation is built like the 3 s case.
                case CalculationBase.ClassA10Min:
                    var signalClassAParameters10min = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters10min.DoTHDOdd = true;
                    var calcCrestFactorSignalCollection10Min =
                        groupCollection.InitiateAggregation10MinTHDOdd(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection10Min.CalculatedDataTHDOdd10MinAggregation);
                    break;
                #endregion
                // Unsupported bases throw NotSupportedException.
                default:
                    throw new System.NotSupportedException($"Not supported type of CalculationBase of {parameter.CalcultionBase}for the group: {parameter.Group}");
            }
        }

        /// <summary>
        /// Registers a THDEven calculation and mirrors BuildTHDOddParameter case for case. That
        /// includes the 200 ms case, which stores the calculation even when
        /// InitCollectionsBeforeCalculations is true.
        /// </summary>
        private static void BuildTHDEvenParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;
            var calculation = parameter.CalcultionBase;

            switch (calculation)
            {
                #region HalfCycle
                case CalculationBase.BHCYC:
                    // The carried cycle from the previous data object adds one to this call's
                    // local count only.
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // Example: 20 cycles give 39 half-cycle values; with a carried cycle, 21
                    // cycles give 41.
                    var numberOfSamples = sumNumberCycles * 2 - 1;    //asking for one second less of samples to include with the sums will be one second

                    //need to build calculation through time interval 
                    isHalfCycleTimeIntervalNeeded = true;
                    // DoHalfCycleTHDEven joins the other half-cycle flags on this signal's shared
                    // entry.
                    var signalParameters = calculateParametersCollections.HalfCycleSingleParameters[signalID];
                    signalParameters.DoHalfCycleTHDEven = true;
                    signalParameters.NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    if (functionParametersContainer.IsIncludeDCInCalc)
                    {
                        signalParameters.IncludeDCInRMS = true;
                    }
                    // Half-cycle THDEven is sized by the half-cycle count and stored under the
                    // parameter.
                    var calcKFactorSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcHalfCycleTHDEven(signalID, numberOfSamples, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcKFactorSignalCollection.HalfCycleTHDEvenCalculation);
                    break;
                #endregion
                #region cycle
                // Per-cycle THDEven uses SimpleVirtualParameters and the count as received.
                case CalculationBase.BCYC:
                    var signalSimpleVirtualParameters = calculateParametersCollections.SimpleVirtualParameters[signalID];

                    signalSimpleVirtualParameters.DoTHDEven = true;
                    isCBCTimeIntervalNeeded = true; //due to maximums
                    var calcSignalCollection =
                        signalCollection.SignalsCycle.InitiateCalcTHDEven(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcSignalCollection.THDEvenCalculation);
                    break;
                #endregion
                #region 200ms
                // As in the THDOdd builder, the group interval flag is raised before the guard, so
                // the 200 ms path always requests the group interval.
                case CalculationBase.ClassA200Msec:
                    isGroupTimeIntervalNeeded = true;
                    if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        var signalClassAParameters = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                        signalClassAParameters.DoTHDEven = true;
                    }
                    // This sits outside the guard, so the 200 ms THDEven calculation is initiated
                    // and stored on every call.
                    var calcGroupSignalCollection = groupCollection.InitiateCalculatedDataTHDEven(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcGroupSignalCollection.THDEvenCalculation);
                    break;
                #endregion
                #region 3Sec
                // The 3 s THDEven aggregation sets DoTHDEven on the Class A entry without
                // consulting InitCollectionsBeforeCalculations.
                case CalculationBase.ClassA3Sec:
                    var signalClassAParameters3Sec = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters3Sec.DoTHDEven = true;
                    var calcCrestFactorSignalCollection3Sec =
                        groupCollection.InitiateAggregation3SecTHDEven(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection3Sec.CalculatedDataTHDEven3SecAggregation);
                    break;
                #endregion
                #region 10minute
                // The 10 min THDEven aggregation uses the same arguments as the 3 s case.
                case CalculationBase.ClassA10Min:
                    var signalClassAParameters10min = calculateParametersCollections.ClassAParametersPerSignal[signalID];
                    signalClassAParameters10min.DoTHDEven = true;
                    var calcCrestFactorSignalCollection10Min =
                        groupCollection.InitiateAggregation10MinTHDEven(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);

                    //calculate in groups (test NOTE: if the group is used for more than one parameter the tempCalculatedParameters should contain the average one)
                    tempCalculatedParameters.Add(parameter, calcCrestFactorSignalCollection10Min.CalculatedDataTHDEven10MinAggregation);
                    break;
                #endregion
                // Unsupported bases throw, with the base and the parameter's group in the message.
                default:
                    throw new System.NotSupportedException($"Not supported type of CalculationBase of {parameter.CalcultionBase}for the group: {parameter.Group}");
            }
        }
    }
}

/*
 * Registers power-factor and waveform measurements for one signal with the calculation stage,
 * choosing the work by the measurement's CalculationBase. Each builder unpacks the measurement,
 * signal identifier, temporary result collection and data object from the container. In most
 * branches it then turns on a Do switch in sigID's entry of the shared
 * CalculatedParametersCollections, asks signalCollection.SignalsCycle to start the matching
 * calculation, and adds that calculation's result holder to the temporary collection, keyed by the
 * measurement. PowerCalc work uses the full-cycle power entries and raises the CBC time-interval
 * flag, while BHCYC work turns the cycle count into a half-cycle count, fills the half-cycle
 * entries and raises the half-cycle flag. Three-phase A_B_C signals use the triple entries and
 * other phases the single entries, except in the per-harmonic builder; the ref flags tell the
 * caller which time intervals to produce.
 */
using System;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        /// <summary>
        /// Registers the source power factor for one signal. The parameter list is the same for all
        /// six builders in this file; here only isCBCTimeIntervalNeeded and
        /// isHalfCycleTimeIntervalNeeded are written, and the other flags are left as received.
        /// sumNumberCycles is passed by value, so the BHCYC adjustment below changes only this
        /// call's copy.
        /// </summary>
        private static void BuildPowerFactorSourceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles,
            bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            // measurement is both the key added to tempCalculatedParameters and the source of the
            // Quantity, AvgType and CalcultionBase values used below.
            var measurement = functionParametersContainer.Parameter;
            var sigID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            // PowerCalc passes sumNumberCycles through unchanged, while BHCYC first converts it to
            // a half-cycle count.
            switch (measurement.CalcultionBase)
            {
                case CalculationBase.PowerCalc:
                    {
                        // The as cast gives null for any identifier that is not a
                        // NetFeedSignalIdentifier, and reading Phase then throws
                        // NullReferenceException, so a net-feed signal is required. Only the
                        // combined A_B_C phase selects the triple collections; every other phase
                        // uses the single-phase ones.
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            // Turns on the power-factor switch in sigID's entry of the three-phase
                            // power parameters, a collection the caller passes in by ref.
                            calculateParametersCollections.PowerTripleParameters[sigID].DoPowerFactor = true;
                            // The requested cycle count, Quantity and AvgType go straight through
                            // from the measurement; only the PowerFactorSourceCalculationTriple
                            // holder of the returned object is stored.
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcPowerFactorSourceTriple(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[sigID].DoPowerFactor = true;
                            var pwrSingleColl = signalCollection.SignalsCycle.InitiateCalcPowerFactorSource(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrSingleColl.PowerFactorSourceCalculation);
                        }
                        // Raised after both phase branches, so any successful PowerCalc build asks
                        // for the CBC time interval. These builders only set flags to true and
                        // never clear one.
                        isCBCTimeIntervalNeeded = true;
                    }
                    break;



                // BHCYC works on half cycles: the cycle count is adjusted for a carried-over
                // cycle, then doubled less one before it is passed to the half-cycle initiators.
                case CalculationBase.BHCYC:
                    {
                        // When the previous data object left a final cycle, that cycle is counted
                        // in as well.
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        // Worked numbers: sumNumberCycles 10 with no carried cycle gives 2*10-1 =
                        // 19; with a carried cycle it becomes 11 and gives 21. A count of 1 gives
                        // 1, and a count of 0 with no carry gives -1, which is passed on as it is.
                        int desiredNumberCycles = (sumNumberCycles * 2) - 1;
                        // Raised before the phase test, so both three-phase and single-phase
                        // half-cycle builds set it.
                        isHalfCycleTimeIntervalNeeded = true;
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            // Half-cycle entries also take the per-cycle waveform sample count
                            // from the current data object, copied here into the triple entry.
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].DoPowerFactor = true;
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].NumberOfSamplesInWaveform =
                            dataObject.NumberOfSamplesForWavePerCycle;
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorSourceTriple(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceCalculationTriple);
                        }
                        else
                        {
                            // The single-phase half-cycle entry gets the same power-factor switch
                            // and sample count as the triple branch above.
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].DoPowerFactor = true;
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].NumberOfSamplesInWaveform =
                            dataObject.NumberOfSamplesForWavePerCycle;
                            // Only the single-phase branch copies the container's DC-inclusion
                            // setting into IncludeDCInRMS; the triple branch leaves that property
                            // as it was.
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            var pwr = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorSource(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwr.PowerFactorSourceCalculation);
                        }
                    }
                    break;

                default:
                    // Only PowerCalc and BHCYC are handled. Any other base throws,
                    // which stops building for this parameter.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + measurement.CalcultionBase.ToString() + "for the group: " + measurement.Group.ToString());

            }
        }

        /// <summary>
        /// Same flow as the source power-factor builder, but it sets DoPowerFactorTrue and starts
        /// the true power-factor initiators. The stored holders are still read from the
        /// PowerFactorSourceCalculation and PowerFactorSourceCalculationTriple properties of the
        /// returned objects.
        /// </summary>
        private static void BuildPowerFactorTrueSourceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles,
            bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var measurement = functionParametersContainer.Parameter;
            var sigID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (measurement.CalcultionBase)
            {
                case CalculationBase.PowerCalc:
                    {
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.PowerTripleParameters[sigID].DoPowerFactorTrue = true;
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcPowerFactorTrueSourceTriple(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceCalculationTriple);

                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[sigID].DoPowerFactorTrue = true;
                            var pwrSingleColl = signalCollection.SignalsCycle.InitiateCalcPowerFactorTrueSource(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrSingleColl.PowerFactorSourceCalculation);
                        }
                        // Raised for both phases, as in the PowerCalc branch of the builder above.
                        isCBCTimeIntervalNeeded = true;
                    }
                    break;

                // Same half-cycle conversion: with sumNumberCycles 4 and a carried cycle, 5 cycles
                // give desiredNumberCycles = 2*5-1 = 9.
                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        int desiredNumberCycles = (sumNumberCycles * 2) - 1;
                        isHalfCycleTimeIntervalNeeded = true;
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].DoPowerFactorTrue = true;
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].NumberOfSamplesInWaveform =
                            dataObject.NumberOfSamplesForWavePerCycle;
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorTrueSourceTriple(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].DoPowerFactorTrue = true;
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].NumberOfSamplesInWaveform =
                                dataObject.NumberOfSamplesForWavePerCycle;
                            // As in the other builders, DC inclusion is copied only into the
                            // single-phase half-cycle entry.
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            var pwr = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorTrueSource(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwr.PowerFactorSourceCalculation);
                        }
                    }
                    break;

                default:
                    // The exception message joins the unhandled base and the measurement's Group
                    // by plain string concatenation.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + measurement.CalcultionBase.ToString() + "for the group: " + measurement.Group.ToString());

            }
        }

        /// <summary>
        /// Registers the source power factor of the fundamental component, switching
        /// DoPowerFactorFundamental. The result properties differ in word order between the triple
        /// object (PowerFactorSourceFundamentalCalculationTriple) and the single object
        /// (PowerFactorFundamentalSourceCalculation), so each branch must read its own name.
        /// </summary>
        private static void BuildPowerFactorSourceFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles,
            bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var measurement = functionParametersContainer.Parameter;
            var sigID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (measurement.CalcultionBase)
            {
                case CalculationBase.PowerCalc:
                    {
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            // The full-cycle count is used here without the carried-cycle
                            // adjustment, which applies only to BHCYC.
                            calculateParametersCollections.PowerTripleParameters[sigID].DoPowerFactorFundamental = true;
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcPowerFactorSourceFundamentalTriple(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceFundamentalCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[sigID].DoPowerFactorFundamental = true;
                            var pwrSingleColl = signalCollection.SignalsCycle.InitiateCalcPowerFactorSourceFundamental(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrSingleColl.PowerFactorFundamentalSourceCalculation);
                        }
                        isCBCTimeIntervalNeeded = true;
                    }
                    break;

                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        // For example, 3 cycles without a carried cycle give 5, and 3 with one
                        // become 4 and give 7.
                        int desiredNumberCycles = (sumNumberCycles * 2) - 1;
                        isHalfCycleTimeIntervalNeeded = true;
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].DoPowerFactorFundamental = true;
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].NumberOfSamplesInWaveform =
                            dataObject.NumberOfSamplesForWavePerCycle;
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorSourceFundamentalTriple(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceFundamentalCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].DoPowerFactorFundamental = true;
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].NumberOfSamplesInWaveform =
                                dataObject.NumberOfSamplesForWavePerCycle;
                            // The fundamental builder copies DC inclusion only for the
                            // single-phase half-cycle entry, like the other builders.
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            var pwr = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorSourceFundamental(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwr.PowerFactorFundamentalSourceCalculation);
                        }
                    }
                    break;

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + measurement.CalcultionBase.ToString() + "for the group: " + measurement.Group.ToString());

            }
        }

        /// <summary>
        /// Registers the harmonics-only source power factor through DoPowerFactorHarmonics and the
        /// Harmonics initiators. Otherwise it follows the same PowerCalc and BHCYC flow as the
        /// source builder, including the triple and single split by phase.
        /// </summary>
        private static void BuildPowerFactorSourceHarmonicsOnlyParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles,
            bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var measurement = functionParametersContainer.Parameter;
            var sigID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (measurement.CalcultionBase)
            {
                case CalculationBase.PowerCalc:
                    {
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            // The stored holder is PowerFactorSourceHarmonicsCalculationTriple
                            // here and PowerFactorHarmonicsSourceCalculation in the single-phase
                            // branch.
                            calculateParametersCollections.PowerTripleParameters[sigID].DoPowerFactorHarmonics = true;
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcPowerFactorSourceHarmonicsTriple(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceHarmonicsCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[sigID].DoPowerFactorHarmonics = true;
                            var pwrSingleColl = signalCollection.SignalsCycle.InitiateCalcPowerFactorSourceHarmonics(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrSingleColl.PowerFactorHarmonicsSourceCalculation);
                        }
                        isCBCTimeIntervalNeeded = true;
                    }
                    break;

                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        // For example, 1 cycle with a carried cycle becomes 2 and gives 3.
                        int desiredNumberCycles = (sumNumberCycles * 2) - 1;
                        isHalfCycleTimeIntervalNeeded = true;
                        if ((sigID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].DoPowerFactorHarmonics = true;
                            calculateParametersCollections.HalfCyclePowerTripleParameters[sigID].NumberOfSamplesInWaveform =
                            dataObject.NumberOfSamplesForWavePerCycle;
                            var pwrTriple = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorSourceHarmonicsTriple(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwrTriple.PowerFactorSourceHarmonicsCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].DoPowerFactorHarmonics = true;
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].NumberOfSamplesInWaveform =
                                dataObject.NumberOfSamplesForWavePerCycle;
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            var pwr = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorSourceHarmonics(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                            tempCalculatedParameters.Add(measurement, pwr.PowerFactorHarmonicsSourceCalculation);
                        }
                    }
                    break;

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + measurement.CalcultionBase.ToString() + "for the group: " + measurement.Group.ToString());

            }
        }

        /// <summary>
        /// Registers the source power factor per harmonic order. Unlike the builders above it has
        /// no three-phase path: PowerCalc acts only on non-A_B_C signals and BHCYC does not test
        /// the phase. The measurement's HarmonicNum chooses between one harmonic and all harmonics.
        /// </summary>
        private static void BuildHarmonicsPowerFactorSourceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles,
            bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var measurement = functionParametersContainer.Parameter;
            var sigID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (measurement.CalcultionBase)
            {
                case CalculationBase.PowerCalc:
                    {
                        // For an A_B_C signal this block is skipped, so no switch is set and
                        // nothing is added to tempCalculatedParameters, yet the CBC flag below is
                        // still raised.
                        if ((sigID as NetFeedSignalIdentifier).Phase != PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.PowerSingleParameters[sigID].DoHarmonicsPowerFactor = true;
                            // HarmonicNum is a nullable int, and reading Value when it holds no
                            // value throws InvalidOperationException, so the measurement must
                            // carry a harmonic number.
                            int desiredHarmonic = measurement.HarmonicNum.Value;
                            // -1 selects the all-harmonics data. Any other value, for example 5,
                            // starts the single-harmonic calculation for order 5 and stores the
                            // holder that SingleHarmonicsPowerFactorSourceCalculation returns for
                            // that same order.
                            if (desiredHarmonic != -1)
                            {
                                var pwrSingle = signalCollection.SignalsCycle.InitiateCalcSingleHarmonicsPowerFactorSource(sigID, sumNumberCycles, measurement.Quantity, desiredHarmonic, measurement.AvgType);
                                tempCalculatedParameters.Add(measurement, pwrSingle.SingleHarmonicsPowerFactorSourceCalculation(desiredHarmonic));
                            }
                            else
                            {
                                // The all-harmonics path stores one pre-calculated data holder
                                // that covers every harmonic, instead of a result for a single
                                // order.
                                var preCalcAllHarmonics = signalCollection.SignalsCycle.InitiateCalcAllHarmonicsPowerFactorSourceData(sigID, sumNumberCycles, measurement.Quantity, measurement.AvgType);
                                tempCalculatedParameters.Add(measurement, preCalcAllHarmonics.CalculatedDataPowerFactorSourceAllHarmonics);
                            }
                        }
                        // Placed outside the phase test, so A_B_C signals raise it too.
                        isCBCTimeIntervalNeeded = true;
                    }
                    break;

                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        int desiredNumberCycles = (sumNumberCycles * 2) - 1;
                        // No phase test follows: every signal, A_B_C included, uses the
                        // single-phase HalfCyclePowerParameters entry, and IncludeDCInRMS is not
                        // copied in this builder.
                        isHalfCycleTimeIntervalNeeded = true;
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].DoHarmonicsPowerFactor = true;
                            calculateParametersCollections.HalfCyclePowerParameters[sigID].NumberOfSamplesInWaveform =
                            dataObject.NumberOfSamplesForWavePerCycle;
                            // The same -1 rule as in the PowerCalc branch, here with the
                            // half-cycle initiators and the doubled-less-one count.
                            int desiredHarmonic = measurement.HarmonicNum.Value;
                            if (desiredHarmonic != -1)
                            {
                                var pwr = signalCollection.SignalsCycle.InitiateCalcHalfCycleSingleHarmonicPowerFactorSource(sigID, desiredNumberCycles, measurement.Quantity, desiredHarmonic, measurement.AvgType);
                                tempCalculatedParameters.Add(measurement, pwr.SingleHarmonicsPowerFactorSourceCalculation(desiredHarmonic));
                            }
                            else
                            {
                                var preCalcAllHarmonics = signalCollection.SignalsCycle.InitiateCalcHalfCycleAllHarmonicsPowerFactorSourceData(sigID, desiredNumberCycles, measurement.Quantity, measurement.AvgType);
                                tempCalculatedParameters.Add(measurement, preCalcAllHarmonics.CalculatedDataPowerFactorSourceAllHarmonics);
                            }
                        }
                    }
                    break;

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + measurement.CalcultionBase.ToString() + "for the group: " + measurement.Group.ToString());

            }
        }

        /// <summary>
        /// Registers a per-cycle waveform measurement. It writes to SimpleVirtualParameters rather
        /// than to the power collections, and its initiator takes no cycle count.
        /// </summary>
        private static void BuildWaveformParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles,
            bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var measurement = functionParametersContainer.Parameter;
            var sigID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            // Eight bases share one path; GroupPowerCalc only raises a flag.
            switch (measurement.CalcultionBase)
            {
                case CalculationBase.PowerCalc:
                case CalculationBase.DataBase:
                case CalculationBase.GenCalc:
                case CalculationBase.SimpleVirtCalc:
                case CalculationBase.TimeIntervalCalc:
                case CalculationBase.PowerFactorTrueCalc:
                case CalculationBase.GroupCalc:
                case CalculationBase.HalfCycleGroupCalc:
                    {
                        // The waveform switch and the per-cycle sample count are set on sigID's
                        // simple virtual entry, whichever of the eight bases was matched.
                        calculateParametersCollections.SimpleVirtualParameters[sigID].DoWaveform = true;
                        calculateParametersCollections.SimpleVirtualParameters[sigID].NumberOfSamplesInWaveform =
                            dataObject.NumberOfSamplesForWavePerCycle;
                        // Only sigID is passed; unlike the power-factor initiators this call takes
                        // no cycle count, Quantity or AvgType.
                        var lcCalcMinWave = signalCollection.SignalsCycle.InitiateCalcWaveform(sigID);
                        tempCalculatedParameters.Add(measurement, lcCalcMinWave.WaveformCalculation);
                        // Requests the cycle-waveform interval rather than the CBC or half-cycle
                        // one.
                        isCycleWaveformTimeIntervalNeeded = true;
                    }
                    break;

                // GroupPowerCalc sets no per-signal entry and adds nothing to
                // tempCalculatedParameters; it only asks the caller for the group waveform
                // interval.
                case CalculationBase.GroupPowerCalc:
                    {
                        isGroupWaveformTimeIntervalNeeded = true;
                    }
                    break;

                default:
                    // BHCYC and any base not listed above throw here.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + measurement.CalcultionBase.ToString() + "for the group: " + measurement.Group.ToString());

            }
        }



    }
}

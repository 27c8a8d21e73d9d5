using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Components;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    /// <summary>
    /// Event detection engine is used to generate the events according to specific rules.
    /// </summary>
    public partial class EventDetectionEngine
    {

        #region Inner methods for evaluation

        /// <summary>
        /// Evaluates whether there is enough successful evaluations in the edd to insert an event
        /// </summary>
        /// <param name="eventDetectionDetails">The event detection details that include the min number of evaluations needed</param>
        /// <param name="isOperationsLogicExist">if all the logic true for this detect point, we need to increment the counter</param>
        /// <param name="numOfIntervalsOfEvent">Number of success evaluations in the edd</param>
        private static bool IsNumOfSuccessBigEnough(EventConfigData.EventDetectionDetails eventDetectionDetails, bool isOperationsLogicExist, ref int numOfIntervalsOfEvent)
        {
            // The counter counts consecutive successful intervals, so it grows only while the
            // logic holds.
            if (isOperationsLogicExist)
            {
                numOfIntervalsOfEvent = numOfIntervalsOfEvent + 1;

                // An event qualifies once the run reaches MinimumHysteresisDuration. With a
                // duration of 3, the third success in a row returns true and later successes keep
                // returning true.
                if (eventDetectionDetails.MinimumHysteresisDuration <= numOfIntervalsOfEvent)
                {
                    return true;
                }
                return false;
            }

            // Any failed interval resets the run to zero, so successes that are not in a row never
            // add up.
            numOfIntervalsOfEvent = 0;
            return false;
        }

        /// <summary>
        /// Evaluates the logic between the operators according to the logic operator enum
        /// </summary>
        /// <param name="eventDetection"> The detection that includes the EventDetectionConfType</param>
        /// <param name="ruleRes">The result of the rules</param>
        /// <returns></returns>
        private static bool EvaluateLogicBetweenOperators(EventConfigData.EventDetection eventDetection, bool ruleRes)
        {

            // This overload sees only one rule result, so AOnly and BOnly both mean "that result
            // is true". Every other operator type returns false.
            switch (eventDetection.LogicBetweenOperatorsType)
            {
                case LogicBetweenOperatorsEnum.AOnly:
                    if (ruleRes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.BOnly:
                    if (ruleRes)
                    {
                        return true;
                    }
                    break;

            }
            return false;
        }

        /// <summary>
        /// Evaluates the logic between the operators according to the logic operator enum
        /// </summary>
        /// <param name="logicBetweenOperatorsEnum"> The enum that includes the operator logic</param>
        /// <param name="ruleRes">The result of the rules</param>
        /// <returns></returns>
        private static bool EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum logicBetweenOperatorsEnum, bool ruleRes)
        {

            // This is the single-result form keyed by the enum itself. It follows the same rule:
            // only AOnly and BOnly can yield true.
            switch (logicBetweenOperatorsEnum)
            {
                case LogicBetweenOperatorsEnum.AOnly:
                    if (ruleRes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.BOnly:
                    if (ruleRes)
                    {
                        return true;
                    }
                    break;

            }
            return false;
        }

        /// <summary>
        /// Evaluates the logic between the operators according to the logic operator enum
        /// </summary>
        /// <param name="logicBetweenOperatorsEnum"> The enum that includes the operator logic</param>
        /// <param name="ruleARes">The result of rule A</param>
        /// <param name="ruleBRes">The result of rule B</param>
        /// <returns></returns>
        private static bool EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum logicBetweenOperatorsEnum, bool ruleARes, bool ruleBRes)
        {

            // Each case tests the pair as its name states. BNotA means B true and A false, and
            // ANotB is the reverse. An unlisted operator returns false.
            switch (logicBetweenOperatorsEnum)
            {
                case LogicBetweenOperatorsEnum.AOnly:
                    if (ruleARes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.BOnly:
                    if (ruleBRes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.BAndA:
                    if (ruleARes && ruleBRes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.BOrA:
                    if (ruleARes || ruleBRes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.BNotA:
                    if (!ruleARes && ruleBRes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.ANotB:
                    if (ruleARes && !ruleBRes)
                    {
                        return true;
                    }
                    break;
                case LogicBetweenOperatorsEnum.AXorB:
                    if (ruleARes ^ ruleBRes)
                    {
                        return true;
                    }
                    break;

                default:
                    return false;
            }

            return false;
        }

        #endregion

        #region Event Detection Duration

        //in case there is long multipleSyncInt period 
        private static double NumOfIntervalsInFullData(long timeSpan, MeasurementParameterBase msrPrm)
        {
            // Converts a PQZ tick span to seconds and divides by the sync interval. For example,
            // 3600 s with a 900 s interval gives 4.
            return TelroLor.PQZTimeSpan.FromPQZTicks(timeSpan).TotalSeconds / msrPrm.SyncInterval.TimeIntervalInSec;
        }

        private static double NumOfIntervalsInFullData(long timeSpan, EventConfigData.EventDetectionDetails eventDetectionDetails)
        {
            // Both operands are long, so this is integer division and the fraction is dropped
            // before the result widens to double. A zero IntervalBetweenSamplesDuration throws
            // DivideByZeroException.
            return timeSpan / eventDetectionDetails.IntervalBetweenSamplesDuration;
        }

        private static long CalcEvaluationPeriodForNumOfIntervals(MeasurementParameterBase msrPrm, long tempEvaluationPeriodInTicks, double numOfIntervalsInFullDataCase, EventConfigData.EventDetectionDetails eventDetectionDetails, float maxMultBy = 1f)
        {
            // maxMultBy scales the cap and the product is cast to int after the multiply. A factor
            // of 1.5 gives 60000, and 0.5 gives 20000.
            int maxNumberOfMsrIntervalToLoad = (int)(maxMultBy * MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD);

            // Only periods longer than the cap are cut. The cut period is cap ×
            // IntervalBetweenSamplesDuration ticks, so it covers exactly the cap's number of
            // sample intervals.
            if (numOfIntervalsInFullDataCase > maxNumberOfMsrIntervalToLoad)
            {
                long evaluationInterval = eventDetectionDetails.IntervalBetweenSamplesDuration;
                // The product is computed as long, so the cap times a large interval does not
                // overflow an int here.
                tempEvaluationPeriodInTicks = maxNumberOfMsrIntervalToLoad * evaluationInterval;
            }

            return tempEvaluationPeriodInTicks;
        }
        #endregion

        #region Find configurations for events

        /// <summary>
        /// finds specific configurations required for some event categories detection
        /// </summary>
        /// <param name="comp">The component on which to run the method</param>
        /// <param name="eventConf">The configuration to search specific configurations for</param>
        public static void FindSpecificEventConfigurations(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConf, long originalStartTime, long originalEndTime, CalculationEventDetails calculationEventDetails)
        {
            //find for STANDARD_ConfigClass.IEEE519_EVENTS type

            SubEngineEnum isEngineEventConfTypeIEEE = eventConf.SubEngineType;

            // Only IEEE 519 current-distortion configurations need extra device settings loaded.
            // Other sub-engines return without changing anything.
            if (isEngineEventConfTypeIEEE == SubEngineEnum.IEEE519_CURRENT_DISTORTION_EVENTS)
            {
                FindIEEE519CurrentDistortionConfigurations(comp, eventConf, originalStartTime, originalEndTime, calculationEventDetails);
            }
        }

        private static void FindIEEE519CurrentDistortionConfigurations(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConf, long originalStartTime, long originalEndTime, CalculationEventDetails calculationEventDetails)
        {

            // The IEEE configuration is expected to have exactly one start detection, and its
            // SpecificMsrPrm must be a StandardMeasurementParameter, or the cast below throws.
            EventDetection eventStartDetection = eventConf.StartEventDetection; //get the single start event detection for ieee conf
            // The settings are loaded once per CalculationEventDetails. A later call keeps the
            // existing object, even if it covers a different time range.
            if (calculationEventDetails.ConfigurationsIEEE519Individual == null)
            {
                //mandatory values for both individual & accumulated per bus
                ConfigurationParameterBase optLoadCurrentInterval = StandardConfigurationMapping.Instance[StandardConfigurationEnum.USER_EVENTS_IEEE519_IND_OPT_LOAD_CUR_INTERVAL];
                ConfigurationParameterBase optShortCircuitCurrent = StandardConfigurationMapping.Instance[StandardConfigurationEnum.USER_EVENTS_IEEE519_IND_OPT_ISC];
                ConfigurationParameterBase optVoltageLevel = StandardConfigurationMapping.Instance[StandardConfigurationEnum.USER_EVENTS_IEEE519_IND_OPT_VOLTAGE_LEVEL];
                //optional values depende on the event measurment type for individual & accumulated per bus
                StandardMeasurementParameter avgDistortion = (StandardMeasurementParameter)eventStartDetection.SpecificMsrPrm;

                // NaN marks a voltage level that was never read. The constructor later turns it
                // into its default.
                double voltageLevelConfVal = double.NaN;    //in volt
                LoadCurrentIntervalEnum demandInterval = LoadCurrentIntervalEnum.SyncInterval15MIN;  // sample in minutes

                // The per-harmonic limits also need the pulse count and the even-harmonic factor.
                // AVERAGE and TOTAL distortion need only voltage, Isc and the demand interval.
                if (avgDistortion.Group == Group.HARMONIC_PHASE_MAGNITUDE)  // if the event measurement is HARMONIC_PHASE_MAGNITUDE - extra configurations should be got and calculated
                {
                    //optional values for HARMONIC_PHASE_MAGNITUDE for individual & accumulated per bus
                    ConfigurationParameterBase optNumOfPulsesInPCC = StandardConfigurationMapping.Instance[StandardConfigurationEnum.USER_EVENTS_IEEE519_IND_OPT_NUM_OF_PULSES_PCC];
                    ConfigurationParameterBase optEvenHarmMultFactor = StandardConfigurationMapping.Instance[StandardConfigurationEnum.USER_EVENTS_IEEE519_IND_OPT_EVEN_HARM_MULT_FACTOR];

                    var configParams = new List<ConfigurationParameterBase>() { optVoltageLevel, optNumOfPulsesInPCC, optShortCircuitCurrent, optEvenHarmMultFactor, optLoadCurrentInterval };

                    BaseValue configVal = null;
                    var configsDic = comp.GetLastConfiguration(configParams);

                    int numOfPulsesInPCC = 0;
                    float evenHarmMultFactor = float.NaN;
                    float shortCircuitCurrent = float.NaN;
                    // A setting missing from the dictionary keeps its sentinel value (NaN or 0),
                    // and the constructor applies the default. A value of the wrong type makes the
                    // `as` cast null and throws NullReferenceException.
                    if (configsDic.TryGetValue(optVoltageLevel, out configVal))
                    {
                        voltageLevelConfVal = (configVal as FENROBEXValue<double>).Value;
                    }
                    if (configsDic.TryGetValue(optNumOfPulsesInPCC, out configVal))
                    {
                        numOfPulsesInPCC = (configVal as FENROBEXValue<int>).Value;
                    }
                    if (configsDic.TryGetValue(optShortCircuitCurrent, out configVal))
                    {
                        shortCircuitCurrent = (configVal as FENROBEXValue<float>).Value;
                    }
                    if (configsDic.TryGetValue(optEvenHarmMultFactor, out configVal))
                    {
                        evenHarmMultFactor = (configVal as FENROBEXValue<float>).Value;
                    }
                    if (configsDic.TryGetValue(optLoadCurrentInterval, out configVal))
                    {
                        // The stored setting is a byte that maps directly onto
                        // LoadCurrentIntervalEnum, with no check that the value is defined.
                        demandInterval = (LoadCurrentIntervalEnum)(configVal as FENROBEXValue<byte>).Value;
                    }
                    else
                    {
                        demandInterval = LoadCurrentIntervalEnum.SyncInterval15MIN;
                    }

                    calculationEventDetails.ConfigurationsIEEE519Individual = new CalculatedConfigIEEE519Individual(voltageLevelConfVal, numOfPulsesInPCC, evenHarmMultFactor, shortCircuitCurrent, demandInterval);
                }
                else
                {
                    float maximumDemandLoadCurrent = float.NaN;

                    var configParams = new List<ConfigurationParameterBase>() { optVoltageLevel, optShortCircuitCurrent, optLoadCurrentInterval };

                    BaseValue configVal = null;
                    var configsDic = comp.GetLastConfiguration(configParams);

                    if (configsDic.TryGetValue(optVoltageLevel, out configVal))
                    {
                        voltageLevelConfVal = (configVal as FENROBEXValue<double>).Value;
                    }
                    if (configsDic.TryGetValue(optShortCircuitCurrent, out configVal))
                    {
                        // Here the ISC setting is passed in the constructor's shortCircuitCurrent
                        // slot, so it ends up as ShortCircuitCurrent. MaximumDemandLoadCurrent is
                        // left unset.
                        maximumDemandLoadCurrent = (configVal as FENROBEXValue<float>).Value;
                    }
                    if (configsDic.TryGetValue(optLoadCurrentInterval, out configVal))
                    {
                        demandInterval = (LoadCurrentIntervalEnum)(configVal as FENROBEXValue<byte>).Value;
                    }

                    calculationEventDetails.ConfigurationsIEEE519Individual = new CalculatedConfigIEEE519Individual(voltageLevelConfVal, demandInterval, maximumDemandLoadCurrent);
                }
            }
        }

        #endregion

        /// <summary>
        /// calculates the maximum allowed limit according to the thresholds in the data base based on the category ranges
        /// </summary>
        /// <param name="exploreEventConfiguration">The configuration that includes the nominal category and thresholds </param>
        /// <param name="eventDetection">The detection that include the spec prm harmonic num</param>
        /// <param name="isShortPeriodEvent">Is a short or long period event</param>
        /// <param name="calculationEventDetails">The calculated event data that is used in several events categories</param>
        /// <param name="stdMsrPrm">The standard measurement parameter</param>
        /// <param name="busVoltage">The bus voltge</param>
        /// <returns></returns>
        private static float FindCurrentDistortionLimit(ExploreEventConfiguration exploreEventConfiguration, EventDetection eventDetection, bool isShortPeriodEvent, CalculationEventDetails calculationEventDetails , StandardMeasurementParameter stdMsrPrm,
                                                        float busVoltage)
        {

            float maxLimit= float.NaN;
            // Isc may be NaN. Both limit lookups then fall back to an Isc/Il ratio of 50.
            float isc = calculationEventDetails.ConfigurationsIEEE519Individual.ShortCircuitCurrent;
            // If MaximumDemandLoadCurrent was never assigned it is 0, and a real Isc divided by it
            // gives infinity.
            float il = calculationEventDetails.ConfigurationsIEEE519Individual.MaximumDemandLoadCurrent;

            if (stdMsrPrm.Group == Group.HARMONIC_PHASE_MAGNITUDE)
            {
                float evenHarmMultFactor = calculationEventDetails.ConfigurationsIEEE519Individual.EvenHarmonicMultFactor;//0.25 for 6 or 12 
                float numOfPulsesInPCC = calculationEventDetails.ConfigurationsIEEE519Individual.NumOfPulsesInPCC;
                // The division is float division, so a 12-pulse system gives sqrt(2) ≈ 1.414. For
                // 6 pulses the result is 1.
                float oddHarmMaltFactor = (float)Math.Sqrt(numOfPulsesInPCC / 6);
                // Odd harmonics are scaled only above 6 pulses. At 6 pulses or fewer the table
                // value is used as is.
                bool isNeedToMultOddHarmonic = numOfPulsesInPCC > 6 ? true : false;
                // HarmonicNum.Value throws if the detection's parameter has no harmonic number.
                int harmonicNum = eventDetection.SpecificMsrPrm.HarmonicNum.Value;

                exploreEventConfiguration.NominalToThresholdsIEEE519.GetHarmonicLimits(harmonicNum, isc, evenHarmMultFactor, oddHarmMaltFactor, il, busVoltage, isNeedToMultOddHarmonic, out maxLimit);
            }

            else if (stdMsrPrm.Group == Group.AVERAGE || stdMsrPrm.Group == Group.TOTAL)
            {
                exploreEventConfiguration.NominalToThresholdsIEEE519.GetDistortionLimits(isc, il, busVoltage, out maxLimit);
            }

            // NaN is returned for any group other than HARMONIC_PHASE_MAGNITUDE, AVERAGE or TOTAL,
            // and also when no range matches.
            return maxLimit;
        }
    }
}

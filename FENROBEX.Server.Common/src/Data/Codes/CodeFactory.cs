/*
 * Expands a parameter code name string into one or more ParameterCode objects by testing the name
 * for fixed prefixes and substrings. GenerateNewCodeItem picks a branch from the name's leading
 * prefix, or from the first match in a long else-if chain of substring tests. Each branch then
 * fills the constructor arguments using the parsers further down: phase and voltage/current
 * tokens, computation type, aggregation suffix, harmonic numbers, channel index, and the fixed
 * token layouts of compliance, flickering, energy and temperature names. Most branches emit one
 * code per attribute in a set filled by SetMinMaxAvg or SetMinMax, and the per-harmonic branches
 * repeat that for every harmonic number the name selects. The class keeps no state between calls;
 * helpers reject unrecognised names by throwing, while a name that matches no branch simply yields
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Every member is static and only the const harmonic bounds below are shared, so each call
    /// works purely from its arguments and leaves nothing behind for the next call.
    /// </summary>
    public static class CodeFactory
    {
        /// <summary>
        /// Default harmonic range for a voltage RMSHarmonic name that has no CLASSA and no explicit
        /// harmonic number. GetActiveHarmonics lists 0 through 511 inclusive, which is 512 numbers.
        /// This minimum is also the start of the default range for non-CLASSA active and reactive
        /// power harmonics.
        /// </summary>
        const int MIN_VOLTAGE_RMS_HARMONIC_NUMBER_CYCLE_BASE = 0;
        const int MAX_VOLTAGE_RMS_HARMONIC_NUMBER_CYCLE_BASE = 511;
        /// <summary>
        /// Current counterpart of the voltage range above: 0 through 255 inclusive gives 256
        /// numbers. The maximum also ends the non-CLASSA active and reactive power harmonic range,
        /// so those names default to 0 to 255 whatever their voltage/current type.
        /// </summary>
        const int MIN_CURRENT_RMS_HARMONIC_NUMBER_CYCLE_BASE = 0;
        const int MAX_CURRENT_RMS_HARMONIC_NUMBER_CYCLE_BASE = 255;
        /// <summary>
        /// Class A range of 1 through 50, which is 50 numbers. It is used by RMSHarmonic names
        /// containing CLASSA, by CLASSA active and reactive power harmonic names, and by all four
        /// group and subgroup groups (RMS and inter) regardless of CLASSA or voltage/current type.
        /// </summary>
        const int MIN_RMS_HARMONIC_NUMBER_CLASSA_BASE = 1;
        const int MAX_RMS_HARMONIC_NUMBER_CLASSA_BASE = 50;
        /// <summary>
        /// Percent ranges start at 2 instead of 0 or 1. A voltage percent name without CLASSA and
        /// without a number defaults to 2 through 511, which is 510 harmonic numbers.
        /// </summary>
        const int MIN_VOLTAGE_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE = 2;
        const int MAX_VOLTAGE_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE = 511;
        /// <summary>
        /// Current percent default of 2 through 255, which is 254 harmonic numbers, used when the
        /// name has a current token and no CLASSA.
        /// </summary>
        const int MIN_CURRENT_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE = 2;
        const int MAX_CURRENT_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE = 255;
        /// <summary>
        /// Class A percent range of 2 through 50, which is 49 numbers. It applies to the percent,
        /// percent-group and percent-subgroup groups whenever CLASSA appears in the name, ahead of
        /// any voltage/current check.
        /// </summary>
        const int MIN_RMSPERCENT_HARMONIC_NUMBER_CLASSA_BASE = 2;
        const int MAX_RMSPERCENT_HARMONIC_NUMBER_CLASSA_BASE = 50;
        /// <summary>
        /// Interharmonic default of 0 through 511, which is 512 numbers. It is shared by the
        /// amplitude, angle and phasor-angle interharmonic groups, with no CLASSA or
        /// voltage/current distinction.
        /// </summary>
        const int MIN_INTERHARMONIC_NUMBER = 0;
        const int MAX_INTERHARMONIC_NUMBER = 511;
        /// <summary>
        /// Returns every code one name expands to. The StartsWith prefix tests run before the
        /// Contains chain, so a name beginning with one of those prefixes never reaches a later
        /// keyword even if it contains one. A null name throws NullReferenceException at the first
        /// StartsWith. A name that matches no branch, or an IO_ name with no recognised IO kind,
        /// returns an empty list instead of throwing. ArgumentException, FormatException and
        /// IndexOutOfRangeException from the helpers propagate unchanged.
        /// </summary>
        public static List<ParameterCode> GenerateNewCodeItem(String CodeName)
        {
            // Branches only append to this list, so its final length is the attribute count,
            // multiplied by the harmonic count in the per-harmonic branches. For example, three
            // attributes times five harmonic numbers gives fifteen codes.
            List<ParameterCode> GeneratedList = new List<ParameterCode>();
            // Each branch assigns this before it reads it. A path that builds nothing, such as an
            // unrecognised IO_ kind, leaves it unassigned, which compiles because nothing after
            // the branches reads it.
            CodesGroup Group;
            // Filled by SetMinMaxAvg (Min, Max, Avg) or SetMinMax (Min, Max). The per-attribute
            // loops build one code per member, in the set's enumeration order, which HashSet does
            // not define. Branches that build a single code with a fixed attribute never read it.
            HashSet<CodesAttribute> AvailableAttributes = new HashSet<CodesAttribute>();
            CodesQuantityUnit UnitType;
            if (CodeName.StartsWith("ENERGY"))
            {

                // Energy names produce exactly one code, carrying the combined MinMaxAvg attribute
                // instead of one code per attribute.
                CodesAttribute CodeAttribute = CodesAttribute.MinMaxAvg;
                Group = CodesGroup.Energy;
                CodeEnergyType EnergyType;
                // Fills both the unit and the energy type from the name's tokens; an unrecognised
                // layout throws before any code is built.
                BuidEnergyCode(CodeName, out UnitType, out EnergyType);
                // Energy is one of the few prefix branches that honours an aggregation suffix. An
                // AGGREGATION word with an unlisted period throws here.
                CodesAggregationType AggregationType = GetAggregationType(CodeName);
                ParameterCode NewCode = new EnergyCode(CodeName, Group, CodeAttribute, UnitType, EnergyType, AggregationType, AvgCalculationType.Arithmetic);
                GeneratedList.Add(NewCode);
            }
            else if (CodeName.StartsWith("COMPLIANCE"))
            {
                // Compliance names also yield a single MinMaxAvg code. BuildComplianceCode reads
                // the standard, compliance kind, time type and measured type from tokens 1 to 4
                // and derives the unit from the measured type, so no unit is set in this branch.
                CodeComplianceStandard ComplianecStandard;
                CodeCompliancesType ComplianceName;
                CodeComplianceMeasuredType ComplianceMeasuredType;
                CodeComplianceTimeType ComplianceTimeType;
                CodesAttribute CodeAttribute = CodesAttribute.MinMaxAvg;
                Group = CodesGroup.Compliance;
                BuildComplianceCode(CodeName, out ComplianecStandard, out ComplianceName, out ComplianceTimeType, out ComplianceMeasuredType, out UnitType);

                ParameterCode NewCode = new ComplianceCode(CodeName, Group, CodeAttribute, UnitType, ComplianecStandard, ComplianceName,ComplianceTimeType, ComplianceMeasuredType, AvgCalculationType.Arithmetic);
                GeneratedList.Add(NewCode);
            }

            else if (CodeName.StartsWith("FLICKERING"))
            {
                // Flickering names get Min, Max and Avg codes, all in per-unit. The group (PLT or
                // PST) and the phase come from tokens 1 and 2, so "FLICKERING_PLT_V23" gives three
                // Flickering_PLT codes on L23.
                SetMinMaxAvg(ref AvailableAttributes);
                UnitType = CodesQuantityUnit.PerUnit;
                CodesPhase Phase;
                BuildFlickeringCode(CodeName, out Group, out Phase);
                foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                {
                    ParameterCode NewCode = new FlickeringCode(CodeName, Group, ParameterAttribute, UnitType, Phase, AvgCalculationType.Arithmetic);
                    GeneratedList.Add(NewCode);
                }
            }
            else if (CodeName.StartsWith("IO_") || CodeName.StartsWith("RMS_V5"))
            {
                // The IO_ and RMS_V5 prefixes share this branch and its IO computation type. The
                // sub-branches below test substrings in order, so the RMS_V5 case is reached only
                // when none of the IO kind keywords occur. An IO_ name with no known kind adds
                // nothing, and the method returns an empty list.
                CodesComputationType ComputationType = CodesComputationType.IO;
                if (CodeName.Contains("DIGITALINPUT"))
                {
                    // Digital inputs get Min and Max codes only, with a boolean unit.
                    Group = CodesGroup.DigitalInput;
                    var BasicCodeType = BinaryBasedBasicCodesType.IODigitalInput;
                    SetMinMax(ref AvailableAttributes);
                    UnitType = CodesQuantityUnit.Bool;
                    CodeIOType DigtalIOType = CodeIOType.DigitalInput;
                    // The channel is the integer in the third underscore-separated token, so
                    // "IO_DIGITALINPUT_3" gives channel 3. A missing or non-numeric third token
                    // throws.
                    int IOChannelIndex = GetCodeChannel(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new IOCode(CodeName, Group, BasicCodeType, ParameterAttribute, UnitType, ComputationType, DigtalIOType, IOChannelIndex, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("DIGITALOUTPUT"))
                {
                    // Same shape as the digital input case, with the output group, basic type and
                    // IO type. Only Min and Max codes are built.
                    Group = CodesGroup.DigitalOutput;
                    var BasicCodeType = BinaryBasedBasicCodesType.IODigitalOutput;
                    SetMinMax(ref AvailableAttributes);
                    UnitType = CodesQuantityUnit.Bool;
                    CodeIOType DigtalIOType = CodeIOType.DigitalOutput;
                    int IOChannelIndex = GetCodeChannel(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new IOCode(CodeName, Group, BasicCodeType, ParameterAttribute, UnitType, ComputationType, DigtalIOType, IOChannelIndex, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }

                }
                else if (CodeName.Contains("RELAY"))
                {
                    // Relay channels follow the digital pattern: boolean unit, Min and Max only,
                    // and a channel taken from the third token.
                    Group = CodesGroup.Relay;
                    var BasicCodeType = BinaryBasedBasicCodesType.IORelay;
                    SetMinMax(ref AvailableAttributes);
                    UnitType = CodesQuantityUnit.Bool;
                    CodeIOType DigtalIOType = CodeIOType.Relay;
                    int IOChannelIndex = GetCodeChannel(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new IOCode(CodeName, Group, BasicCodeType, ParameterAttribute, UnitType, ComputationType, DigtalIOType, IOChannelIndex, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }

                }
                else if (CodeName.Contains("ANALOGUEINPUT"))
                {
                    // Analogue channels switch the unit to Analog but still emit only Min and Max.
                    // The channel again comes from the third name token.
                    Group = CodesGroup.AnalogueInput;
                    var BasicCodeType = BinaryBasedBasicCodesType.IOAnalogInput;
                    SetMinMax(ref AvailableAttributes);
                    UnitType = CodesQuantityUnit.Analog;
                    CodeIOType DigtalIOType = CodeIOType.AnalogueInput;
                    int IOChannelIndex = GetCodeChannel(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new IOCode(CodeName, Group, BasicCodeType, ParameterAttribute, UnitType, ComputationType, DigtalIOType, IOChannelIndex, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }

                }
                else if (CodeName.Contains("ANALOGUEOUTPUT"))
                {
                    // Output counterpart of the analogue input case, with the same unit,
                    // attributes and channel parsing.
                    Group = CodesGroup.AnalogueOutput;
                    var BasicCodeType = BinaryBasedBasicCodesType.IOAnalogOutput;
                    SetMinMax(ref AvailableAttributes);
                    UnitType = CodesQuantityUnit.Analog;
                    CodeIOType DigtalIOType = CodeIOType.AnalogueOutput;
                    int IOChannelIndex = GetCodeChannel(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new IOCode(CodeName, Group, BasicCodeType, ParameterAttribute, UnitType, ComputationType, DigtalIOType, IOChannelIndex, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("RMS_V5"))
                {
                    //V5 code
                    Group = CodesGroup.Vdc;
                    // This case has no channel token, so the index is fixed at 0 and
                    // GetCodeChannel is not called. Unlike the IO kinds, it emits Min, Max and Avg
                    // codes in volts and passes RMS instead of arithmetic averaging.
                    var BasicCodeType = BinaryBasedBasicCodesType.V5;
                    SetMinMaxAvg(ref AvailableAttributes);
                    UnitType = CodesQuantityUnit.Volt;
                    CodeIOType DigtalIOType = CodeIOType.Vdc;
                    int IOChannelIndex = 0;
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new IOCode(CodeName, Group, BasicCodeType, ParameterAttribute, UnitType, ComputationType, DigtalIOType, IOChannelIndex, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }

            }
            else if (CodeName.StartsWith("USER_VALUES_"))
            {
                // User value names split into USER, VALUES and the number, so GetCodeChannel's
                // fixed index of 2 lands on the number: "USER_VALUES_7" gives channel 7. These
                // codes carry no unit and only Min and Max attributes.
                Group = CodesGroup.UserValues;
                var ComputationType = CodesComputationType.UserValue;
                var BasicCodeType = BinaryBasedBasicCodesType.UserValues;
                SetMinMax(ref AvailableAttributes);
                UnitType = CodesQuantityUnit.NoUnit;
                int IOChannelIndex = GetCodeChannel(CodeName);
                foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                {
                    ParameterCode NewCode = new UserValueCode(CodeName, Group, BasicCodeType, ParameterAttribute, UnitType, ComputationType, IOChannelIndex, AvgCalculationType.Arithmetic);
                                                              
                    GeneratedList.Add(NewCode);
                }
            }
            else if (CodeName.StartsWith("TEMPERATURE"))
            {
                // Temperature names yield one MinMaxAvg code in Celsius.
                var CodeAttribute = CodesAttribute.MinMaxAvg;
                Group = CodesGroup.Temperature;
                UnitType = CodesQuantityUnit.Celsius;
                CodeTemperatureType TemperatureType;
                // The type is read from the name's ending (EXTERNAL, DSP or PSU); any other ending
                // throws.
                BuildTemperatureCode(CodeName, out TemperatureType);
                ParameterCode NewCode = new TemperatureCode(CodeName, Group, CodeAttribute, UnitType, TemperatureType, AvgCalculationType.Arithmetic);
                GeneratedList.Add(NewCode);
            }
            else if (CodeName.StartsWith("TOLERANCE"))
            {
                // Tolerance names yield one MinMaxAvg percent code.
                var CodeAttribute = CodesAttribute.MinMaxAvg;
                Group = CodesGroup.Tolerance;
                SetMinMaxAvg(ref AvailableAttributes);
                UnitType = CodesQuantityUnit.Percent;
                CodesVoltageCurrentType VoltageCurrentType;
                CodesPhase Phase;
                // This is the two-output overload. It has no _TOTAL token and no basic-type
                // output, and it maps _I23 to phase L12. A name with no recognised phase token
                // throws.
                SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase);
                ParameterCode NewCode = new ToleranceCode(CodeName, Group, CodeAttribute, UnitType, Phase, VoltageCurrentType, AvgCalculationType.Arithmetic);
                GeneratedList.Add(NewCode);
            }
            else
            {
                // Four flags are read once from the whole name and consulted only by some branches
                // below. Statistics and data-existence markers replace the per-attribute loop with
                // a single Base-attribute code. The fundamental and harmonics markers select which
                // harmonics the power codes include. Branches that do not test a flag build their
                // usual codes even when the name carries that marker.
                bool IsStatisticsCode = false, IsDataExsistenceCode = false, IsFundamentalCode = false, IsHarmonicsCode = false;
                if (CodeName.Contains("_STATISTICS"))
                {
                    IsStatisticsCode = true;
                }
                if (CodeName.Contains("_DATAEXISTENCE"))
                {
                    IsDataExsistenceCode = true;
                }
                if (CodeName.Contains("_FUNDAMENTAL"))
                {
                    IsFundamentalCode = true;
                }
                if (CodeName.Contains("_HARMONICS"))
                {
                    IsHarmonicsCode = true;
                }
                // The chain below uses substring matches, so its order decides the outcome.
                // Keywords that contain shorter ones come first: the filtered and device FREQUENCY
                // variants before plain FREQUENCY, WAVE_FUNDAMENTAL before WAVE_, the HARMONIC_
                // RMS keywords, HARMONICRMS_ and TRUERMS_ before RMS_, HARMONIC_REACTIVEPOWER_
                // before REACTIVEPOWER_ before ACTIVEPOWER_, ZEROUNBALANCE before UNBALANCE, and
                // HARMONIC_INTERPHASORANGLE_ before PHASORANGLE_. Moving a test up can reroute
                // names.
                if (CodeName.Contains("FREQUENCYWITHFIRFILTER_"))
                {
                    // FIR-filtered frequency codes need a phase token, because
                    // SetVoltOrCurrentAndPhase throws without one. The aggregation is fixed to
                    // Base whatever suffix the name has.
                    Group = CodesGroup.FrequencyWithFIRFilter;
                    SetMinMaxAvg(ref AvailableAttributes);
                    var BinaryBasedBasicType = BinaryBasedBasicCodesType.Frequency;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    // The basic type assigned just above is overwritten by this out argument, so
                    // the value the code ends up with comes from the name's phase token.
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BinaryBasedBasicType);
                    UnitType = CodesQuantityUnit.Hertz;
                    CodesComputationType ComputationType;
                    // The computation type follows the name: CLASSA selects class A, and HARMONIC_
                    // anywhere in the name selects the harmonic variants.
                    SetComputationType(CodeName, out ComputationType);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = CodesAggregationType.Base;
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = null;

                            NewCode = new FrequencyCode(CodeName, Group, BinaryBasedBasicType, ParameterAttribute, UnitType,
                                                                        Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, 
                                                                        AvgCalculationType.Arithmetic);
                            // HasSummaryData is cleared on each of the Min, Max and Avg codes
                            // after construction. The FFT-filter branch below leaves the
                            // constructor's value in place.
                            NewCode.HasSummaryData = false;
                        GeneratedList.Add(NewCode);

                    }

                }
                else if (CodeName.Contains("FREQUENCYWITHFFTFILTER_"))
                {
                    // The FFT-filter variant fixes the computation type to BinaryCycleBased
                    // instead of reading CLASSA from the name. Aggregation is fixed to Base.
                    Group = CodesGroup.FrequencyWithFFTFilter;
                    SetMinMaxAvg(ref AvailableAttributes);
                    var BinaryBasedBasicType = BinaryBasedBasicCodesType.Frequency;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BinaryBasedBasicType);
                    UnitType = CodesQuantityUnit.Hertz;
                    CodesComputationType ComputationType = CodesComputationType.BinaryCycleBased;
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = CodesAggregationType.Base;


                    // With _STATISTICS the loop is replaced by a single StatisticsCode with the
                    // Base attribute; otherwise three FrequencyCodes are built.
                    if (!IsStatisticsCode)
                    {
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = null;

                            NewCode = new FrequencyCode(CodeName, Group, BinaryBasedBasicType, ParameterAttribute, UnitType,
                                                                        Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);

                            GeneratedList.Add(NewCode);

                        }
                    }
                    else
                    {
                        var NewCode = new StatisticsCode(CodeName, Group, BinaryBasedBasicType, CodesAttribute.Base, UnitType,
                                                                     Phase, ComputationType, VoltageCurrentType,
                                                                     HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("FREQUENCYWITHFILTER_"))
                {
                    // Unlike the FIR and FFT variants, this one honours an aggregation suffix and
                    // derives its computation type from CLASSA and HARMONIC_. Like the FIR
                    // variant, it clears HasSummaryData on each code.
                    Group = CodesGroup.FrequencyWithFilter;
                    SetMinMaxAvg(ref AvailableAttributes);
                    var BinaryBasedBasicType = BinaryBasedBasicCodesType.Frequency;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BinaryBasedBasicType);
                    UnitType = CodesQuantityUnit.Hertz;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    // An unlisted AGGREGATION period throws here. A name without the word falls
                    // back to Base, or to BaseClassA when _CLASSA appears.
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = null;
                        NewCode = new FrequencyCode(CodeName, Group, BinaryBasedBasicType, ParameterAttribute, UnitType,
                                                                    Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        NewCode.HasSummaryData = false;
                        GeneratedList.Add(NewCode);

                    }

                }
                else if (CodeName.Contains("FREQUENCYDEVICE"))
                {
                    // Device frequency has no phase: the voltage/current type and the phase stay
                    // None and SetVoltOrCurrentAndPhase is not called, so no phase token is
                    // needed.
                    Group = CodesGroup.Frequency;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.None;
                    CodesPhase Phase = CodesPhase.None;
                    var BinaryBasedBasicType = BinaryBasedBasicCodesType.Frequency;
                    VoltageCurrentType = CodesVoltageCurrentType.None;
                    Phase = CodesPhase.None;
                    UnitType = CodesQuantityUnit.Hertz;
                    CodesComputationType ComputationType;
                    // The computation type still comes from the name, so CLASSA in a device
                    // frequency name selects BinaryClassABased.
                    SetComputationType(CodeName, out ComputationType);

                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    // Statistics is tested first, so a name carrying both _STATISTICS and
                    // _DATAEXISTENCE yields one StatisticsCode and no data-existence code.
                    if (IsStatisticsCode)
                    {
                        var NewCode = new StatisticsCode(CodeName, Group, BinaryBasedBasicType, CodesAttribute.Base, UnitType,
                                                                     Phase, ComputationType, VoltageCurrentType,
                                                                     HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                    else if (IsDataExsistenceCode)
                    {
                        // The boolean argument is false on this path. The RMS_ branch passes true
                        // only when the name has both the _STATISTICS and _DATAEXISTENCE markers.
                        var NewCode = new DataExistenceCode(CodeName, Group, BinaryBasedBasicType, CodesAttribute.Base, UnitType,
                                                                     Phase, ComputationType, VoltageCurrentType,
                                                                     HarmonicsInCalculation, AggregationType, false, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                    else
                    {
                        // Without either marker, this branch builds VoltageCurrentCodes instead of
                        // the FrequencyCodes the other frequency branches use.
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BinaryBasedBasicType, ParameterAttribute, UnitType,
                                                                        Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);


                            GeneratedList.Add(NewCode);

                        }
                    }
                }
                else if (CodeName.Contains("FREQUENCY"))
                {
                    // Plain frequency names read a phase from the name only when they contain
                    // _CLASSA. Otherwise the type and phase stay None and the computation type is
                    // Frequency. So "FREQUENCY_V1_CLASSA" resolves to voltage on L1 with
                    // BinaryClassABased, while a name without _CLASSA needs no phase token.
                    Group = CodesGroup.Frequency;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.None;
                    CodesPhase Phase = CodesPhase.None;
                    var BinaryBasedBasicType = BinaryBasedBasicCodesType.Frequency;
                    CodesComputationType ComputationType;
                    if (CodeName.Contains("_CLASSA"))
                    {
                        // Inside the class A case a phase token is required; a _CLASSA frequency
                        // name without one throws here.
                        SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BinaryBasedBasicType);
                        ComputationType = CodesComputationType.BinaryClassABased;
                    }
                    else
                    {
                        VoltageCurrentType = CodesVoltageCurrentType.None;
                        Phase = CodesPhase.None;
                        ComputationType = CodesComputationType.Frequency;
                    }
                    UnitType = CodesQuantityUnit.Hertz;

                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = null;
                        // With _STATISTICS this branch still loops, so it yields three
                        // StatisticsCodes (Min, Max, Avg) instead of the single Base-attribute
                        // code other branches build.
                        if (!IsStatisticsCode)
                        {
                            NewCode = new FrequencyCode(CodeName, Group, BinaryBasedBasicType, ParameterAttribute, UnitType,
                                                                        Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        }
                        else
                        {
                            NewCode = new StatisticsCode(CodeName, Group, BinaryBasedBasicType, ParameterAttribute, UnitType,
                                                                        Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        }
                        GeneratedList.Add(NewCode);

                    }

                }
                else if (CodeName.Contains("PEAK_"))
                {           
                    // Peak codes are stored under a wave name: every occurrence of PEAK is
                    // replaced by WAVE, so "PEAK_V1" becomes "WAVE_V1" while Group stays Peak.
                    // Phase, computation type and aggregation are still parsed from the original
                    // name.
                    var CodeName_Wave = CodeName.Replace("PEAK", "WAVE");
                    Group = CodesGroup.Peak;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BinaryBasedBasicType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BinaryBasedBasicType);
                    SetComputationType(CodeName, out ComputationType);
                    // The unit comes from the voltage/current type, so a peak name whose phase
                    // token is an _L combination or _TOTAL throws here.
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);

                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName_Wave, Group, BinaryBasedBasicType, ParameterAttribute, UnitType,
                                                                    Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("WAVEWITHFILTER_"))
                {
                    // Filtered wave codes force BinaryWaveBasedClassA whatever the name says and
                    // keep only Min and Max. The unit requires a plain _V or _I token.
                    Group = CodesGroup.WaveWithFilter;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryWaveBasedClassA;
                    // This throws for combined voltage-and-current tokens, as in the peak branch.
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("WAVEWITHDIGITALFILTER_"))
                {
                    // Digital-filter waves match the analogue-filter case except for the group.
                    // Both read the aggregation suffix, while the FFT and separator variants below
                    // fix Base.
                    Group = CodesGroup.WaveWithDigitalFilter;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryWaveBasedClassA;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("WAVEWITHFFTFILTER_"))
                {
                    // The overlapping-FFT wave variant uses FrequencyWaveBased computation and
                    // fixes the aggregation to Base, ignoring any suffix.
                    Group = CodesGroup.WaveWithOverlapingFFTFilter;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.FrequencyWaveBased;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = CodesAggregationType.Base;
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("WAVEWITHSEPARATOR_"))
                {
                    // Separator waves force class A wave computation and Base aggregation, and
                    // emit Min and Max in volts or amperes.
                    Group = CodesGroup.WaveSeparator;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryWaveBasedClassA;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = CodesAggregationType.Base;
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("WAVE_FUNDAMENTAL"))
                {
                    // This must be tested before WAVE_, because the name contains it. CLASSA
                    // anywhere in the name gives class A wave computation. The
                    // harmonics-in-calculation value is Fundamental instead of All, which is the
                    // only difference from the plain WAVE_ branch.
                    Group = CodesGroup.WaveFundamental;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);

                    if (CodeName.Contains("CLASSA"))
                    {
                        ComputationType = CodesComputationType.BinaryWaveBasedClassA;
                    }
                    else
                    { ComputationType = CodesComputationType.BinaryWaveBased; }
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.Fundamental;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("WAVE_"))
                {
                    // Plain wave codes are reached only after every longer wave keyword has been
                    // tested. CLASSA chooses between the class A and cycle wave computations.
                    Group = CodesGroup.Wave;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);

                    if (CodeName.Contains("CLASSA"))
                    {
                        ComputationType = CodesComputationType.BinaryWaveBasedClassA;
                    }
                    else
                    { ComputationType = CodesComputationType.BinaryWaveBased; }
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("WAVEBASE_"))
                {
                    // "WAVEBASE_" does not contain "WAVE_", because the letter after WAVE differs,
                    // so this test runs only when no earlier wave keyword matched. A name
                    // containing both would be taken by the WAVE_ branch above.
                    Group = CodesGroup.WaveBase;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);

                    if (CodeName.Contains("CLASSA"))
                    {
                        ComputationType = CodesComputationType.BinaryWaveBasedClassA;
                    }
                    else
                    { ComputationType = CodesComputationType.BinaryWaveBased; }
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("HARMONIC_RMSPERCENT_"))
                {
                    // Per-harmonic percent codes. GetParameterName strips a trailing numeric or
                    // range token and leaves a trailing underscore, GetActiveHarmonics yields the
                    // numbers, and one SingleHarmonicCode is built per number and attribute.
                    // "HARMONIC_RMSPERCENT_V1_2-4" gives names ending _2, _3 and _4, each with
                    // Min, Max and Avg, nine codes in all.
                    Group = CodesGroup.RMSHarmonicPercent;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    // The base name keeps its trailing underscore, so appending the number below
                    // yields names such as "HARMONIC_RMSPERCENT_V1_3".
                    string ParameterName = GetParameterName(CodeName);
                    // Without an explicit number the default range is large: a voltage name
                    // without CLASSA covers 2 through 511, which with three attributes makes 1530
                    // codes.
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_GROUPRMSPERCENT_"))
                {
                    // Percent group codes use the percent bounds (2 to 50 for CLASSA), not the 1
                    // to 50 range that the RMS group branch gets, because GetActiveHarmonics
                    // groups them with the percent cases.
                    Group = CodesGroup.RMSHarmonicPercentGroup;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_SUBGROUPRMSPERCENT_"))
                {
                    // Percent subgroup codes follow the same expansion and percent bounds as the
                    // group branch above.
                    Group = CodesGroup.RMSHarmonicPercentSubGroup;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_RMS_"))
                {
                    // Absolute harmonic amplitudes in volts or amperes, averaged as RMS. The
                    // defaults are 1 to 50 with CLASSA, otherwise 0 to 511 for voltage or 0 to 255
                    // for current. "HARMONIC_RMS_I2" therefore expands to 256 numbers times 3
                    // attributes, 768 codes.
                    Group = CodesGroup.RMSHarmonic;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    // The unit needs a plain voltage or current token, and GetActiveHarmonics also
                    // throws for combined types when CLASSA is absent.
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_GROUPRMS_"))
                {
                    // Group RMS codes default to 1 through 50 regardless of CLASSA or
                    // voltage/current type: 50 numbers, 150 codes.
                    Group = CodesGroup.RMSHarmonicGroup;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_SUBGROUPRMS_"))
                {
                    // Subgroup RMS codes share the group's fixed 1 to 50 default and RMS
                    // averaging.
                    Group = CodesGroup.RMSHarmonicSubGroup;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }

                else if (CodeName.Contains("HARMONICRMS_"))
                {
                    // Without the underscore after HARMONIC this is a single whole-signal
                    // quantity, not a per-harmonic expansion: one VoltageCurrentCode per attribute
                    // with RMS averaging. SetComputationType sees no "HARMONIC_" in such a name,
                    // so it picks a non-harmonic type.
                    Group = CodesGroup.HarmonicRMS;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("TRUERMS_"))
                {
                    // True RMS codes follow the same single-quantity pattern with RMS averaging,
                    // and must precede the generic RMS_ test that their name also satisfies.
                    Group = CodesGroup.TrueRMS;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("RMS_"))
                {
                    // Catches any name containing RMS_ that no earlier test took. The markers
                    // replace the Min, Max and Avg loop with one Base code.
                    // "RMS_V1_STATISTICS_DATAEXISTENCE" gives a DataExistenceCode with true,
                    // "RMS_V1_DATAEXISTENCE" gives one with false, and "RMS_V1_STATISTICS" gives a
                    // StatisticsCode.
                    Group = CodesGroup.RMS;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    // Unlike the THD and device frequency branches, data existence wins over
                    // statistics here when both markers are present.
                    if (IsStatisticsCode)
                    {
                        if (!IsDataExsistenceCode)
                        {
                            ParameterCode NewCode = new StatisticsCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);

                            GeneratedList.Add(NewCode);
                        }
                        else
                        {
                            ParameterCode NewCode = new DataExistenceCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, true, AvgCalculationType.RMS);

                            GeneratedList.Add(NewCode);
                        }
                    }
                    else if (IsDataExsistenceCode)
                    {
                        ParameterCode NewCode = new DataExistenceCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, false, AvgCalculationType.RMS);

                        GeneratedList.Add(NewCode);
                    }
                    else
                    {
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("THD_"))
                {
                    // THD codes are in percent with arithmetic averaging. Statistics wins over
                    // data existence when both markers appear, which is the reverse of the RMS_
                    // branch.
                    Group = CodesGroup.THD;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    if (!IsStatisticsCode)
                    {
                        if (!IsDataExsistenceCode)
                        {
                            foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                            {
                                ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                                GeneratedList.Add(NewCode);
                            }
                        }
                        else
                        {
                            ParameterCode NewCode = new DataExistenceCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, false, AvgCalculationType.Arithmetic);

                            GeneratedList.Add(NewCode);
                        }
                    }
                    else
                    {
                        ParameterCode NewCode = new StatisticsCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);

                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("CREST_"))
                {
                    // Crest codes take their unit from the voltage/current token and average
                    // arithmetically; a combined _L token throws in SetQuantityUnit.
                    Group = CodesGroup.Crest;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("KFACTOR_"))
                {
                    // K-factor codes mirror the crest branch but pass RMS averaging.
                    Group = CodesGroup.KFactor;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("HARMONIC_ACTIVEPOWER_"))
                {
                    // Per-harmonic active power in watts. The default range is 1 to 50 with
                    // CLASSA, otherwise 0 to 255, whatever the voltage/current type. Because the
                    // unit is fixed, combined _L tokens are accepted here.
                    Group = CodesGroup.ActivePowerHarmonic;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Watt;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_REACTIVEPOWER_"))
                {
                    // Reactive counterpart in VAr, with the same harmonic ranges and expansion as
                    // the active power harmonics.
                    Group = CodesGroup.ReactivePowerHarmonic;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.VAr;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                                UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                                AggregationType, HarmonicNumber, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("REACTIVEPOWER_"))
                {
                    // Harmonics selection: _FUNDAMENTAL wins over _HARMONICS when both appear and
                    // gives Fundamental; _HARMONICS alone gives AllExceptFirstHarmonic; neither
                    // gives All. Statistics gives one Base StatisticsCode. The data-existence flag
                    // is not tested in this branch.
                    Group = CodesGroup.ReactivePower;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.VAr;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation;
                    if (IsFundamentalCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.Fundamental;
                    }
                    else if (IsHarmonicsCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.AllExceptFirstHarmonic;
                    }
                    else
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    }
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    if (!IsStatisticsCode)
                    {
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                    else
                    {
                        ParameterCode NewCode = new StatisticsCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);

                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("ACTIVEPOWER_"))
                {
                    // REACTIVEPOWER_ names never arrive here, because the branch above matches
                    // them first. Selection, markers and averaging otherwise match that branch,
                    // with watts as the unit.
                    Group = CodesGroup.ActivePower;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Watt;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation;
                    if (IsFundamentalCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.Fundamental;
                    }
                    else if (IsHarmonicsCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.AllExceptFirstHarmonic;
                    }
                    else
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    }
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    if (!IsStatisticsCode)
                    {
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                    else
                    {
                        ParameterCode NewCode = new StatisticsCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);

                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("APPARENTPOWER_"))
                {
                    // Apparent power uses the same harmonics selection and statistics handling, in
                    // VA with RMS averaging.
                    Group = CodesGroup.ApparentPower;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.VA;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation;
                    if (IsFundamentalCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.Fundamental;
                    }
                    else if (IsHarmonicsCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.AllExceptFirstHarmonic;
                    }
                    else
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    }
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    if (!IsStatisticsCode)
                    {
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                    else
                    {
                        ParameterCode NewCode = new StatisticsCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);

                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("POWERFACTOR_"))
                {
                    // Power factor follows the apparent power pattern, in the PF unit with RMS
                    // averaging.
                    Group = CodesGroup.PowerFactor;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.PF;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation;
                    if (IsFundamentalCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.Fundamental;
                    }
                    else if (IsHarmonicsCode)
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.AllExceptFirstHarmonic;
                    }
                    else
                    {
                        HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    }
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    if (!IsStatisticsCode)
                    {
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                    else
                    {
                        ParameterCode NewCode = new StatisticsCode(CodeName, Group, BasicCodeType, CodesAttribute.Base,
                                                                    UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                    HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);

                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("ZEROUNBALANCE_VOLTAGE"))
                {
                    // Unbalance and sequence names carry no phase token. The type, the phase
                    // (L123TopologyDependent) and the V123 or I123 basic type are fixed per
                    // branch, so SetVoltOrCurrentAndPhase is not called. This test must precede
                    // UNBALANCE_VOLTAGE, which its keyword contains.
                    Group = CodesGroup.Zero_Unbalance;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Voltage;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.V123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("ZEROUNBALANCE_CURRENT"))
                {
                    // Current zero unbalance, also in percent with RMS averaging.
                    Group = CodesGroup.Zero_Unbalance;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Current;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.I123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("UNBALANCE_VOLTAGE"))
                {
                    // Any UNBALANCE_VOLTAGE name not already taken as zero unbalance is classed as
                    // negative unbalance.
                    Group = CodesGroup.Negative_Unbalance;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Voltage;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.V123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("UNBALANCE_CURRENT"))
                {
                    // Current negative unbalance, matched only after ZEROUNBALANCE_CURRENT was
                    // ruled out.
                    Group = CodesGroup.Negative_Unbalance;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Current;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.I123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Percent;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("POSITIVE_VOLTAGE_SEQUENCE"))
                {
                    // Sequence components are in volts or amperes instead of the percent used for
                    // unbalance.
                    Group = CodesGroup.Positive_Sequence;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Voltage;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.V123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Volt;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("POSITIVE_CURRENT_SEQUENCE"))
                {
                    // Positive-sequence current, in amperes.
                    Group = CodesGroup.Positive_Sequence;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Current;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.I123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Ampere;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("NEGATIVE_VOLTAGE_SEQUENCE"))
                {
                    // Negative-sequence voltage, in volts.
                    Group = CodesGroup.Negative_Sequence;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Voltage;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.V123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Volt;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("NEGATIVE_CURRENT_SEQUENCE"))
                {
                    // Negative-sequence current, in amperes.
                    Group = CodesGroup.Negative_Sequence;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Current;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.I123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Ampere;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("ZERO_VOLTAGE_SEQUENCE"))
                {
                    // Zero-sequence voltage, in volts.
                    Group = CodesGroup.Zero_Sequence;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Voltage;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.V123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Volt;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("ZERO_CURRENT_SEQUENCE"))
                {
                    // Zero-sequence current, in amperes.
                    Group = CodesGroup.Zero_Sequence;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Current;
                    CodesPhase Phase = CodesPhase.L123TopologyDependent;
                    var BasicCodeType = BinaryBasedBasicCodesType.I123;
                    CodesComputationType ComputationType;
                    SetComputationType(CodeName, out ComputationType);
                    UnitType = CodesQuantityUnit.Ampere;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);

                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.RMS);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("HARMONIC_INTER_"))
                {
                    // Interharmonic amplitudes force BinaryClassABasedHarmonic and default to 0
                    // through 511. Every interharmonic name contains "_INTER", which matches the
                    // _IN test in SetVoltOrCurrentAndPhase. A later phase token overrides that
                    // match; with no other token the code resolves to neutral current in amperes.
                    Group = CodesGroup.InterHarmonicAmplitude;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABasedHarmonic;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            AggregationType, HarmonicNumber, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_INTERANGLE_"))
                {
                    // Interharmonic angles are in radians with arithmetic averaging and skip
                    // SetQuantityUnit, so combined _L tokens are accepted.
                    Group = CodesGroup.InterHarmonicAngle;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABasedHarmonic;
                    UnitType = CodesQuantityUnit.Radians;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            AggregationType, HarmonicNumber, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_INTERPHASORANGLE_"))
                {
                    // Phasor angles mirror the angle branch. This test must precede PHASORANGLE_,
                    // which the keyword contains.
                    Group = CodesGroup.InterHarmonicPhasorsAngle;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABasedHarmonic;
                    UnitType = CodesQuantityUnit.Radians;
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            AggregationType, HarmonicNumber, AvgCalculationType.Arithmetic);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_INTERGROUP_"))
                {
                    // Interharmonic groups default to 1 through 50, not the 0 through 511 of
                    // single interharmonics.
                    Group = CodesGroup.InterHarmonicGroup;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABasedHarmonic;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            AggregationType, HarmonicNumber, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("HARMONIC_INTERSUBGROUP_"))
                {
                    // Interharmonic subgroups share the group's 1 to 50 default and RMS averaging.
                    Group = CodesGroup.InterHarmonicSubGroup;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABasedHarmonic;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    string ParameterName = GetParameterName(CodeName);
                    List<int> HarmonicNubmerList = GetActiveHarmonics(CodeName, Group, VoltageCurrentType);
                    foreach (int HarmonicNumber in HarmonicNubmerList)
                    {
                        string HarmonicParameterName = ParameterName + HarmonicNumber.ToString();
                        foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                        {
                            ParameterCode NewCode = new SingleHarmonicCode(HarmonicParameterName, Group, BasicCodeType, ParameterAttribute,
                                                                            UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                            AggregationType, HarmonicNumber, AvgCalculationType.RMS);
                            GeneratedList.Add(NewCode);
                        }
                    }
                }
                else if (CodeName.Contains("PHASORANGLE_"))
                {
                    // The fundamental phasor angle is one code per attribute, not per harmonic, in
                    // radians with BinaryClassABasedHarmonic fixed.
                    Group = CodesGroup.FundamentalPhasorAngle;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABasedHarmonic;
                    UnitType = CodesQuantityUnit.Radians;
                    SetMinMaxAvg(ref AvailableAttributes);

                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("UNDERDEVIATION_"))
                {
                    // The computation type is fixed to BinaryClassABased. The unit starts as volts
                    // or amperes and switches to percent for 3-second, 10-minute and 2-hour
                    // aggregations. "UNDERDEVIATION_V1_10MINAGGREGATION" is therefore in percent,
                    // while "UNDERDEVIATION_V1_1HOURAGGREGATION" stays in volts.
                    Group = CodesGroup.UnderDeviation;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABased;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    // SetQuantityUnit above has already run, so a combined _L token throws even
                    // for aggregations that would have switched the unit to percent.
                    if (AggregationType == CodesAggregationType.ThreeSeconds ||
                        AggregationType == CodesAggregationType.TenMinutes ||
                        AggregationType == CodesAggregationType.TwoHours)
                    {
                        UnitType = CodesQuantityUnit.Percent;
                    }
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("OVERDEVIATION_"))
                {
                    // Over-deviation applies the same unit switch for the same three aggregations.
                    Group = CodesGroup.OverDeviation;
                    CodesVoltageCurrentType VoltageCurrentType;
                    CodesPhase Phase;
                    CodesComputationType ComputationType;
                    BinaryBasedBasicCodesType BasicCodeType;
                    SetVoltOrCurrentAndPhase(CodeName, out VoltageCurrentType, out Phase, out BasicCodeType);
                    ComputationType = CodesComputationType.BinaryClassABased;
                    SetQuantityUnit(VoltageCurrentType, out UnitType);
                    SetMinMaxAvg(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = GetAggregationType(CodeName);
                    if (AggregationType == CodesAggregationType.ThreeSeconds ||
                        AggregationType == CodesAggregationType.TenMinutes ||
                        AggregationType == CodesAggregationType.TwoHours)
                    {
                        UnitType = CodesQuantityUnit.Percent;
                    }
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }
                }
                else if (CodeName.Contains("FLAGGING"))
                {
                    // Flagging codes are fixed to voltage L1 with basic type V1, a boolean unit,
                    // BaseClassA aggregation and only Min and Max, whatever tokens the name
                    // carries.
                    Group = CodesGroup.Flagging;
                    CodesVoltageCurrentType VoltageCurrentType = CodesVoltageCurrentType.Voltage;
                    CodesPhase Phase = CodesPhase.L1;
                    var BasicCodeType = BinaryBasedBasicCodesType.V1;
                    CodesComputationType ComputationType = CodesComputationType.BinaryClassABased;
                    UnitType = CodesQuantityUnit.Bool;
                    SetMinMax(ref AvailableAttributes);
                    CodeHarmonicsInCalculation HarmonicsInCalculation = CodeHarmonicsInCalculation.All;
                    CodesAggregationType AggregationType = CodesAggregationType.BaseClassA;
                    foreach (CodesAttribute ParameterAttribute in AvailableAttributes)
                    {
                        ParameterCode NewCode = new VoltageCurrentCode(CodeName, Group, BasicCodeType, ParameterAttribute,
                                                                        UnitType, Phase, ComputationType, VoltageCurrentType,
                                                                        HarmonicsInCalculation, AggregationType, AvgCalculationType.Arithmetic);
                        GeneratedList.Add(NewCode);
                    }

                }
            }
            // Empty when the name matched no branch; otherwise the codes appear in build order.
            return GeneratedList;
        }
     
        /// <summary>
        /// Adds Min, Max and Avg to the caller's set; existing entries stay. A set already holding
        /// Min and Max ends with three members, not five.
        /// </summary>
        public static void SetMinMaxAvg(ref HashSet<CodesAttribute> AvailableAttributes)
        {
            AvailableAttributes.Add(CodesAttribute.Min);
            AvailableAttributes.Add(CodesAttribute.Max);
            AvailableAttributes.Add(CodesAttribute.Avg);
        }
        /// <summary>
        /// Two-attribute fill for codes without an average, such as IO, wave and peak values.
        /// Calling it after SetMinMaxAvg leaves Avg in place.
        /// </summary>
        public static void SetMinMax(ref HashSet<CodesAttribute> AvailableAttributes)
        {
            AvailableAttributes.Add(CodesAttribute.Min);
            AvailableAttributes.Add(CodesAttribute.Max);
        }

        /// <summary>
        /// Chooses among four computation types from two independent substring tests anywhere in
        /// the name: "HARMONIC_" selects the harmonic variants and "CLASSA" selects class A.
        /// "HARMONIC_RMS_V1_CLASSA" gives BinaryClassABasedHarmonic, "THD_I2" gives
        /// BinaryCycleBased, and "HARMONICRMS_V1", which lacks the underscore, also gives
        /// BinaryCycleBased.
        /// </summary>
        public static void SetComputationType(string Code, out CodesComputationType ComputationType)
        {

            if (Code.Contains("HARMONIC_"))
            {
                if (Code.Contains("CLASSA"))
                {
                    ComputationType = CodesComputationType.BinaryClassABasedHarmonic;
                }
                else
                {
                    ComputationType = CodesComputationType.BinaryCycleBasedHarmonic;
                }
            }
            else
            {
                if (Code.Contains("CLASSA"))
                {
                    ComputationType = CodesComputationType.BinaryClassABased;
                }
                else
                {
                    ComputationType = CodesComputationType.BinaryCycleBased;
                }
            }

        }
        /// <summary>
        /// Maps only the two single-quantity types: Voltage to Volt and Current to Ampere.
        /// VoltageAndCurrent (from _L or _TOTAL tokens) and None throw ArgumentException, so every
        /// caller needs a name with a _V or _I token.
        /// </summary>
        public static void SetQuantityUnit(CodesVoltageCurrentType VoltOrCurrent, out CodesQuantityUnit QuantityUnit)
        {
            if (VoltOrCurrent == CodesVoltageCurrentType.Voltage)
            {
                QuantityUnit = CodesQuantityUnit.Volt;
            }
            else if (VoltOrCurrent == CodesVoltageCurrentType.Current)
            {
                QuantityUnit = CodesQuantityUnit.Ampere;
            }
            else
            {
                throw new ArgumentException("Not known VoltageCurrentType");
            }
        }
        /// <summary>
        /// Resolves the voltage/current type and phase from tokens anywhere in the name. Each test
        /// is a separate if, so the last match wins, and longer tokens are tested after their
        /// prefixes: for "TOLERANCE_V123", the _V1, _V12 and _V123 tests fire in turn and leave
        /// L123Delta. This overload has no _TOTAL token.
        /// </summary>
        public static void SetVoltOrCurrentAndPhase(string Code, out CodesVoltageCurrentType VoltOrCurr, out CodesPhase Phase)
        {
            //voltage or current
            VoltOrCurr = CodesVoltageCurrentType.None;
            Phase = CodesPhase.None;
            if (Code.Contains("_I1"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L1;
            }
            if (Code.Contains("_I2"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L2;
            }
            if (Code.Contains("_I3"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L3;
            }
            // _IN is tested after _I1 to _I3, so a name matching both, such as one containing
            // _INTER and _I2, ends on LN. The four-output overload tests _IN first.
            if (Code.Contains("_IN"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.LN;
            }
            if (Code.Contains("_I5"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L5;
            }
            // _I12 follows _I1, so "_I12" names, which also match "_I1", end on L12.
            if (Code.Contains("_I12"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L12;
            }
            if (Code.Contains("_I23"))// I23 is merged into I12
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L12;
            }
            if (Code.Contains("_I31"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L31;
            }
            // This is the last current token, overriding the _I1 and _I12 matches it also
            // triggers.
            if (Code.Contains("_I123"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                Phase = CodesPhase.L123Delta;
            }
            // Voltage tokens come after current ones, so a name with both a _V and an _I token
            // resolves to voltage.
            if (Code.Contains("_V1"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.L1;
            }
            if (Code.Contains("_V2"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.L2;
            }
            if (Code.Contains("_V3"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.L3;
            }
            if (Code.Contains("_VN"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.LN;
            }
            // _V12 follows _V1, so "_V12" ends on L12 instead of L1.
            if (Code.Contains("_V12"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.L12;
            }
            if (Code.Contains("_V23"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.L23;
            }
            if (Code.Contains("_V31"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.L31;
            }
            if (Code.Contains("_V123"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                Phase = CodesPhase.L123Delta;
            }
            // _L tokens are tested last and mark combined voltage-and-current quantities, so any
            // _L match overrides earlier _V or _I matches.
            if (Code.Contains("_L1"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                Phase = CodesPhase.L1;
            }
            if (Code.Contains("_L2"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                Phase = CodesPhase.L2;
            }
            if (Code.Contains("_L3"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                Phase = CodesPhase.L3;
            }
            if (Code.Contains("_LN"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                Phase = CodesPhase.LN;
            }
            // _L12 follows _L1 for the same prefix reason as the _V and _I pairs.
            if (Code.Contains("_L12"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                Phase = CodesPhase.L12;
            }
            if (Code.Contains("_L23"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                Phase = CodesPhase.L23;
            }
            if (Code.Contains("_L31"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                Phase = CodesPhase.L31;
            }
            // Type and phase are set together in every branch, so this fires only when no token
            // matched: "TOLERANCE" alone throws "Unknown code Type TOLERANCE".
            if (VoltOrCurr == CodesVoltageCurrentType.None || Phase == CodesPhase.None)
            {
                throw new ArgumentException("Unknown code Type " + Code);
            }
        }
        /// <summary>
        /// Same token scan, plus the basic code type naming the measured channel or pair. Here _IN
        /// is tested first, so every other phase token overrides it, which lets "HARMONIC_INTER_I1"
        /// end as I1. _I23 keeps its own I23 and L23 mapping, and _TOTAL, tested last, overrides
        /// every other token.
        /// </summary>
        public static void SetVoltOrCurrentAndPhase(string Code, out CodesVoltageCurrentType VoltOrCurr, out CodesPhase Phase, out BinaryBasedBasicCodesType BinaryBasedBasicType)
        {
            //voltage or current
            VoltOrCurr = CodesVoltageCurrentType.None;
            Phase = CodesPhase.None;
            BinaryBasedBasicType = BinaryBasedBasicCodesType.None;
            if (Code.Contains("_IN"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.IN;
                Phase = CodesPhase.LN;
            }
            // _I1 after _IN: "HARMONIC_INTER_I1" matches both and ends as I1 on L1.
            if (Code.Contains("_I1"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I1;
                Phase = CodesPhase.L1;

            }
            if (Code.Contains("_I2"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I2;
                Phase = CodesPhase.L2;
            }
            if (Code.Contains("_I3"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I3;
                Phase = CodesPhase.L3;
            }
            if (Code.Contains("_I5"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I5;
                Phase = CodesPhase.L5;
            }
            // Tested after _I1, so "_I12" ends as I12 on L12 instead of I1 on L1.
            if (Code.Contains("_I12"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I12;
                Phase = CodesPhase.L12;
            }
            if (Code.Contains("_I23"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I23;
                Phase = CodesPhase.L23;
            }
            if (Code.Contains("_I31"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I31;
                Phase = CodesPhase.L31;
            }
            // This is the last current token: "_I123" also matches _I1 and _I12 but ends as I123
            // on L123Delta.
            if (Code.Contains("_I123"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Current;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.I123;
                Phase = CodesPhase.L123Delta;
            }
            // Voltage tokens override any current match tested above.
            if (Code.Contains("_V1"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V1;
                Phase = CodesPhase.L1;
            }
            if (Code.Contains("_V2"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V2;
                Phase = CodesPhase.L2;
            }
            if (Code.Contains("_V3"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V3;
                Phase = CodesPhase.L3;
            }
            if (Code.Contains("_VN"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.VN;
                Phase = CodesPhase.LN;
            }
            // Tested after _V1, so "_V12" ends as V12 on L12.
            if (Code.Contains("_V12"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V12;
                Phase = CodesPhase.L12;
            }
            if (Code.Contains("_V23"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V23;
                Phase = CodesPhase.L23;
            }
            if (Code.Contains("_V31"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V31;
                Phase = CodesPhase.L31;
            }
            // "_V123" overrides the _V1 and _V12 matches it also triggers.
            if (Code.Contains("_V123"))
            {
                VoltOrCurr = CodesVoltageCurrentType.Voltage;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V123;
                Phase = CodesPhase.L123Delta;
            }
            // Combined tokens pair voltage and current on one phase, giving V1I1 for _L1.
            if (Code.Contains("_L1"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V1I1;
                Phase = CodesPhase.L1;
            }
            if (Code.Contains("_L2"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V2I2;
                Phase = CodesPhase.L2;
            }
            if (Code.Contains("_L3"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V3I3;
                Phase = CodesPhase.L3;
            }
            // "_LN" is the combined neutral, separate from the _IN and _VN tokens.
            if (Code.Contains("_LN"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.VNIN;
                Phase = CodesPhase.LN;
            }
            // Tested after _L1, so "_L12" ends as V12I12.
            if (Code.Contains("_L12"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V12I12;
                Phase = CodesPhase.L12;
            }
            if (Code.Contains("_L23"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V23I23;
                Phase = CodesPhase.L23;
            }
            if (Code.Contains("_L31"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V31I31;
                Phase = CodesPhase.L31;
            }
            // _TOTAL is tested last and overrides every phase token, giving the all-phase
            // combination on L123TopologyDependent.
            if (Code.Contains("_TOTAL"))
            {
                VoltOrCurr = CodesVoltageCurrentType.VoltageAndCurrent;
                BinaryBasedBasicType = BinaryBasedBasicCodesType.V123I123;
                Phase = CodesPhase.L123TopologyDependent;
            }
            // All three outputs are set together in each branch, so this throws only when no token
            // matched.
            if (VoltOrCurr == CodesVoltageCurrentType.None || Phase == CodesPhase.None || BinaryBasedBasicType == BinaryBasedBasicCodesType.None)
            {
                throw new ArgumentException("Unknown code Type " + Code);

            }
        }
        /// <summary>
        /// Returns the first period suffix found, in the order tested. A name without the word
        /// AGGREGATION gets Base, or BaseClassA when _CLASSA appears. A name that contains
        /// AGGREGATION with an unlisted period throws. "RMS_V1_CLASSA_10MINAGGREGATION" gives
        /// TenMinutes, not BaseClassA, because the period tests come first.
        /// </summary>
        public static CodesAggregationType GetAggregationType(string Code)
        {
            if (Code.Contains("_3SECAGGREGATION"))
            {
                return CodesAggregationType.ThreeSeconds;
            }
            else if (Code.Contains("_10SECAGGREGATION"))
            {
                return CodesAggregationType.TenSeconds;
            }
            else if (Code.Contains("_5MINAGGREGATION"))
            {
                return CodesAggregationType.FiveMinutes;
            }
            else if (Code.Contains("_10MINAGGREGATION"))
            {
                return CodesAggregationType.TenMinutes;
            }
            else if (Code.Contains("_15MINAGGREGATION"))
            {
                return CodesAggregationType.FifteenMinutes;
            }
            else if (Code.Contains("_30MINAGGREGATION"))
            {
                return CodesAggregationType.ThirtyMinutes;
            }
            else if (Code.Contains("_1HOURAGGREGATION"))
            {
                return CodesAggregationType.OneHour;
            }
            else if (Code.Contains("_2HOURAGGREGATION"))
            {
                return CodesAggregationType.TwoHours;
            }
            else if (Code.Contains("_1DAYAGGREGATION"))
            {
                return CodesAggregationType.OneDay;
            }
            else if (Code.Contains("_1MONTHAGGREGATION"))
            {
                return CodesAggregationType.OneMonth;
            }
            else if (Code.Contains("_AUTOMATIC"))
            {
                return CodesAggregationType.Automatic;
            }
            else if (!Code.Contains("AGGREGATION"))
            {
                if (Code.Contains("_CLASSA"))
                {
                    return CodesAggregationType.BaseClassA;
                }
                else
                {
                    return CodesAggregationType.Base;
                }
            }
            else
            {
                throw new ArgumentException("Unknown Aggregation " + Code);
            }
        }
        /// <summary>
        /// Reads the harmonic numbers from the last underscore-separated token. "a-b" gives the
        /// inclusive range a to b, a plain integer gives that one number, and anything else falls
        /// back to a default range per group. "HARMONIC_RMS_V1_3-5" gives 3, 4 and 5;
        /// "HARMONIC_RMS_V1_7" gives 7. The voltage/current type matters only for the defaults.
        /// </summary>
        public static List<int> GetActiveHarmonics(string Code, CodesGroup Group, CodesVoltageCurrentType VoltCurrType)
        {
            List<int> HarmonicNumberList = new List<int>();
            string[] CodeSplit = Code.Split('_');
            int LastIndex = CodeSplit.Length - 1;
            // The token must split into exactly two parts, so "1-2-3" throws ArgumentException.
            // Non-numeric parts make int.Parse throw FormatException, and "-5" fails on its empty
            // first part.
            if (CodeSplit[LastIndex].Contains("-"))
            {
                string[] CodeSplitTwo = CodeSplit[LastIndex].Split('-');
                if (CodeSplitTwo.Length != 2)
                {
                    throw new ArgumentException("Not legal Index");
                    
                }
                int StartVal = int.Parse(CodeSplitTwo[0]);
                int EndVal = int.Parse(CodeSplitTwo[1]);
                // A start above the end, such as "9-3", yields an empty list and therefore no
                // codes. Explicit ranges are not compared with the MIN/MAX constants.
                for (int i = StartVal; i <= EndVal; i++)
                {
                    HarmonicNumberList.Add(i);                                       
                }
            }
            else
            {
                int TmpVal;
                // A single integer is used as is, without a range check.
                if (int.TryParse(CodeSplit[LastIndex], out TmpVal))
                {
                    HarmonicNumberList.Add(TmpVal);                     
                }
                else
                {
                    // No explicit number means the whole default range for the group. Each case
                    // below sets both bounds or throws before the loop.
                    int StartVal, EndVal;
                    switch (Group)
                    {

                        case CodesGroup.RMSHarmonic:
                            // CLASSA is tested before the voltage/current type. Without it,
                            // voltage gets 0 to 511, current gets 0 to 255, and a combined type
                            // throws.
                            if (Code.Contains("CLASSA"))
                            {
                                StartVal = MIN_RMS_HARMONIC_NUMBER_CLASSA_BASE;
                                EndVal = MAX_RMS_HARMONIC_NUMBER_CLASSA_BASE;
                            }
                            else if (VoltCurrType == CodesVoltageCurrentType.Voltage)
                            {
                                StartVal = MIN_VOLTAGE_RMS_HARMONIC_NUMBER_CYCLE_BASE;
                                EndVal = MAX_VOLTAGE_RMS_HARMONIC_NUMBER_CYCLE_BASE;

                            }
                            else if (VoltCurrType == CodesVoltageCurrentType.Current)
                            {
                                StartVal = MIN_CURRENT_RMS_HARMONIC_NUMBER_CYCLE_BASE;
                                EndVal = MAX_CURRENT_RMS_HARMONIC_NUMBER_CYCLE_BASE;

                            }
                            else
                            {
                                throw new ArgumentException("Not legal voltage current type " + VoltCurrType.ToString());
                            }
                            break;
                        case CodesGroup.RMSHarmonicGroup:
                        case CodesGroup.RMSHarmonicSubGroup:
                        case CodesGroup.InterHarmonicGroup:
                        case CodesGroup.InterHarmonicSubGroup:
                            // Group and subgroup amplitudes, including the interharmonic ones,
                            // always use 1 to 50, regardless of CLASSA or voltage/current type.
                            if (true)
                            {
                                StartVal = MIN_RMS_HARMONIC_NUMBER_CLASSA_BASE;
                                EndVal = MAX_RMS_HARMONIC_NUMBER_CLASSA_BASE;
                            }
                            break;
                        case CodesGroup.RMSHarmonicPercent:
                        case CodesGroup.RMSHarmonicPercentGroup:
                        case CodesGroup.RMSHarmonicPercentSubGroup:
                            // Percent groups use 2 to 50 with CLASSA, otherwise 2 to 511 for
                            // voltage or 2 to 255 for current; a combined type throws.
                            if (Code.Contains("CLASSA"))
                            {
                                StartVal = MIN_RMSPERCENT_HARMONIC_NUMBER_CLASSA_BASE;
                                EndVal = MAX_RMSPERCENT_HARMONIC_NUMBER_CLASSA_BASE;
                            }
                            else if (VoltCurrType == CodesVoltageCurrentType.Voltage)
                            {
                                StartVal = MIN_VOLTAGE_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE;
                                EndVal = MAX_VOLTAGE_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE;

                            }
                            else if (VoltCurrType == CodesVoltageCurrentType.Current)
                            {
                                StartVal = MIN_CURRENT_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE;
                                EndVal = MAX_CURRENT_RMSPERCENT_HARMONIC_NUMBER_CYCLE_BASE;

                            }
                            else
                            {
                                throw new ArgumentException("Not legal voltage current type " + VoltCurrType.ToString());
                            }
                            break;
                        case CodesGroup.ActivePowerHarmonic:
                        case CodesGroup.ReactivePowerHarmonic:
                            // Power harmonics use 1 to 50 with CLASSA, otherwise 0 to 255. The
                            // type is not checked, so combined _L tokens are accepted.
                            if (Code.Contains("CLASSA"))
                            {
                                StartVal = MIN_RMS_HARMONIC_NUMBER_CLASSA_BASE;
                                EndVal = MAX_RMS_HARMONIC_NUMBER_CLASSA_BASE;
                            }
                            else
                            {
                                StartVal = MIN_VOLTAGE_RMS_HARMONIC_NUMBER_CYCLE_BASE;
                                EndVal = MAX_CURRENT_RMS_HARMONIC_NUMBER_CYCLE_BASE;

                            }
                            break;
                        case CodesGroup.InterHarmonicAmplitude:
                        case CodesGroup.InterHarmonicAngle:
                        case CodesGroup.InterHarmonicPhasorsAngle:
                            // Interharmonic amplitude and angle groups always use 0 to 511.
                            StartVal = MIN_INTERHARMONIC_NUMBER;
                            EndVal = MAX_INTERHARMONIC_NUMBER;
                            break;
                        default:
                            // Any non-harmonic group throws, so only the per-harmonic branches can
                            // call this method.
                            throw new ArgumentException("The Group " + Group.ToString() + " is not harmonic type group");

                    }
                    // The loop is inclusive: 1 to 50 yields 50 numbers and 0 to 511 yields 512.
                    for (int i = StartVal; i <= EndVal; i++)
                    {
                        HarmonicNumberList.Add(i);
                    }
                }
            }
            return HarmonicNumberList;
        }        

        /// <summary>
        /// Builds the base name that GenerateNewCodeItem suffixes with each harmonic number. A last
        /// token holding a dash or an integer is dropped; otherwise it is kept. Every kept token is
        /// followed by an underscore, so "HARMONIC_RMS_V1_CLASSA_1-3" and "HARMONIC_RMS_V1_CLASSA"
        /// both give "HARMONIC_RMS_V1_CLASSA_".
        /// </summary>
        public static string GetParameterName(string CodeName)
        {
            string[] CodeSplit = CodeName.Split('_');
            StringBuilder SB = new StringBuilder();
            int LastIndex = CodeSplit.Length - 1;
            string TmpIndex = CodeSplit[LastIndex];
            int TmpInt;
            // This accepts any dash, while GetActiveHarmonics also requires exactly two integer
            // parts. A last token that passes here but not there throws in GetActiveHarmonics,
            // which the branches call next.
            if (TmpIndex.Contains("-") || int.TryParse(TmpIndex, out TmpInt))
            {
                for (int i = 0; i < LastIndex; i++)
                {
                    SB.Append(CodeSplit[i]);
                    SB.Append("_");
                }
            }
            else
            {
                // A name ending in an underscore has an empty last token, which is kept, so "A_"
                // comes back as "A__".
                for (int i = 0; i <= LastIndex; i++)
                {
                    SB.Append(CodeSplit[i]);
                    SB.Append("_");

                }
            }
            return SB.ToString();
        }
        /// <summary>
        /// Returns the integer in the third underscore-separated token: "IO_RELAY_2" gives 2, while
        /// "IO_RELAY_X" throws ArgumentException. A name with fewer than three tokens throws
        /// IndexOutOfRangeException from the array access instead.
        /// </summary>
        public static int GetCodeChannel(string Code)
        {
            string[] CodeSplit = Code.Split('_');
            int Chanel;
            if (!int.TryParse(CodeSplit[2], out Chanel))
            {
                throw new ArgumentException("Not legal IO Code : " + Code);                
            }
            return Chanel;
        }

        /// <summary>
        /// Parses the fixed layout COMPLIANCE_standard_kind_time_measured, comparing each token
        /// with case-sensitive Equals. "COMPLIANCE_EN50160_VOLTDIPS_WINDOW_STATUS" gives EN50160,
        /// VoltDips, Window and Status with a Bool unit. Fewer than five tokens throws
        /// IndexOutOfRangeException, and tokens after the fifth are ignored.
        /// </summary>
        public static void BuildComplianceCode(string CodeName, out CodeComplianceStandard ComplianecStandard, out CodeCompliancesType ComplianceName, out CodeComplianceTimeType ComplianceTimeType, out CodeComplianceMeasuredType ComplianceMeasuredType, out CodesQuantityUnit QuantityUnit)
        {
            string[] CodeSplit = CodeName.Split('_');
             if (CodeSplit[1].Equals("EN50160"))
            {
                ComplianecStandard = CodeComplianceStandard.EN50160;
            }
            //User configuration
             else if (CodeSplit[1].Equals("USERCONFIGURATION"))
             {
                 ComplianecStandard = CodeComplianceStandard.UserConfiguration;
             }
            else
            {
                throw new ArgumentException("Unknown Standard " + CodeSplit[1]);
            }

            // Each kind must be one underscore-free word matching exactly, since the name was
            // split on underscores.
            if (CodeSplit[2].Equals("OVERALL"))
            {
                ComplianceName = CodeCompliancesType.OverAll;
            }
            else if (CodeSplit[2].Equals("FREQUENCY"))
            {
                ComplianceName = CodeCompliancesType.Frequency;
            }
            else if (CodeSplit[2].Equals("VOLTVARIATIONS"))
            {
                ComplianceName = CodeCompliancesType.VoltVariation;
            }
            else if (CodeSplit[2].Equals("RAPIDVOLTCHANGE"))
            {
                ComplianceName = CodeCompliancesType.RapidVoltChange;
            }
            else if (CodeSplit[2].Equals("VOLTDIPS"))
            {
                ComplianceName = CodeCompliancesType.VoltDips;
            }
            else if (CodeSplit[2].Equals("SHORTVOLTINTERRUPTIONS"))
            {
                ComplianceName = CodeCompliancesType.ShortVoltInterruptions;
            }
            else if (CodeSplit[2].Equals("LONGVOLTINTERRUPTIONS"))
            {
                ComplianceName = CodeCompliancesType.LongVoltInterruptions;
            }
            else if (CodeSplit[2].Equals("TEMPORARYOVERVOLTAGE"))
            {
                ComplianceName = CodeCompliancesType.TemporaryOverVoltage;
            }
            else if (CodeSplit[2].Equals("TRANSIENTOVERVOLTAGE"))
            {
                ComplianceName = CodeCompliancesType.TransientOverVoltage;
            }
            else if (CodeSplit[2].Equals("VOLTAGEUNBALANCE"))
            {
                ComplianceName = CodeCompliancesType.VoltageUnbalance;
            }
            else if (CodeSplit[2].Equals("VOLTAGEHARMONIC"))
            {
                ComplianceName = CodeCompliancesType.VoltageHarmonic;
            }
            else if (CodeSplit[2].Equals("INTERHARMONICVOLTAGEHARMONIC"))
            {
                ComplianceName = CodeCompliancesType.InterHarmonicVoltageHarmonic;
            }
            else if (CodeSplit[2].Equals("FLICKERSEVERITY"))
            {
                ComplianceName = CodeCompliancesType.FlickerSeverity;
            }
            else
            {
                throw new ArgumentException("Unknown Type " + CodeSplit[2]);
            }
            // The time type is only PERIOD or WINDOW; anything else throws.
            if (CodeSplit[3].Equals("PERIOD"))
            {
                ComplianceTimeType = CodeComplianceTimeType.Period;
            }
            else if (CodeSplit[3].Equals("WINDOW"))
            {
                ComplianceTimeType = CodeComplianceTimeType.Window;
            }
            else
            {
                throw new ArgumentException("Unknown Time Type " + CodeSplit[3]);
            }
            // The measured type also decides the unit: STATUS gives Bool and PERCENT gives
            // Percent.
            if (CodeSplit[4].Equals("STATUS"))
            {
                ComplianceMeasuredType = CodeComplianceMeasuredType.Status;
                QuantityUnit = CodesQuantityUnit.Bool;
            }
            else if (CodeSplit[4].Equals("PERCENT"))
            {
                ComplianceMeasuredType = CodeComplianceMeasuredType.Percent;
                QuantityUnit = CodesQuantityUnit.Percent;
            }
            else
            {
                throw new ArgumentException("Unknown Measured Type " + CodeSplit[4]);
            }
        }

        /// <summary>
        /// Token 1 must be PLT or PST, and token 2 a voltage phase. Only V1 to V3, V12, V23 and V31
        /// are recognised, so neutral or current tokens throw.
        /// </summary>
        public static void BuildFlickeringCode(string CodeName, out CodesGroup Group, out CodesPhase Phase)
        {
            string[] CodeSplit = CodeName.Split('_');
            if (CodeSplit[1].Equals("PLT"))
            {
                Group = CodesGroup.Flickering_PLT;
            }
            else if (CodeSplit[1].Equals("PST"))
            {
                Group = CodesGroup.Flickering_PST;
            }
            else
            {
                throw new ArgumentException("Unknown Flickering " + CodeSplit[1]);
            }

            if (CodeSplit[2].Equals("V1"))
            {
                Phase = CodesPhase.L1;
            }
            else if (CodeSplit[2].Equals("V2"))
            {
                Phase = CodesPhase.L2;
            }
            else if (CodeSplit[2].Equals("V3"))
            {
                Phase = CodesPhase.L3;
            }
            else if (CodeSplit[2].Equals("V12"))
            {
                Phase = CodesPhase.L12;
            }
            else if (CodeSplit[2].Equals("V23"))
            {
                Phase = CodesPhase.L23;
            }
            else if (CodeSplit[2].Equals("V31"))
            {
                Phase = CodesPhase.L31;
            }
            else
            {
                throw new ArgumentException("Unknown Flickering Phase " + CodeSplit[2]);
            }
        }

        /// <summary>
        /// Token 1 selects active (P, watt-hours), reactive (Q, VAr-hours) or apparent (S,
        /// VA-hours) energy. P and Q also need token 3 to be IN or OUT, and token 2 is not
        /// examined. S needs only two tokens, while P and Q need at least four or an
        /// IndexOutOfRangeException results.
        /// </summary>
        public static void BuidEnergyCode(string CodeName, out CodesQuantityUnit QuantityUnit, out CodeEnergyType EnergyType)
        {
            string[] CodeSplit = CodeName.Split('_');
            if (CodeSplit[1].Equals("P"))
            {
                QuantityUnit = CodesQuantityUnit.WattHour;
                if (CodeSplit[3].Equals("IN"))
                {
                    EnergyType = CodeEnergyType.P_IN;
                }
                else if (CodeSplit[3].Equals("OUT"))
                {
                    EnergyType = CodeEnergyType.P_OUT;
                }
                else
                {
                    throw new ArgumentException("Not legal Energy Code : " + CodeName);
                }
            }
            else if (CodeSplit[1].Equals("Q"))
            {
                QuantityUnit = CodesQuantityUnit.VArHour;
                if (CodeSplit[3].Equals("IN"))
                {
                    EnergyType = CodeEnergyType.Q_IN;
                }
                else if (CodeSplit[3].Equals("OUT"))
                {
                    EnergyType = CodeEnergyType.Q_OUT;
                }
                else
                {
                    throw new ArgumentException("Not legal Energy Code : " + CodeName);
                }
            }
            else if (CodeSplit[1].Equals("S"))
            {
                QuantityUnit = CodesQuantityUnit.VAHour;
                EnergyType = CodeEnergyType.S;
            }
            else
            {
                throw new ArgumentException("Not legal Energy Code : " + CodeName);
            }
        }

        /// <summary>
        /// Matches the end of the whole name, not a token, so any prefix works as long as the name
        /// ends in EXTERNAL, DSP or PSU. A suffix placed after those words makes the name
        /// unrecognised.
        /// </summary>
        public static void BuildTemperatureCode(string CodeName, out CodeTemperatureType TemperatureType)
        {
            if (CodeName.EndsWith("EXTERNAL"))
            {
                TemperatureType = CodeTemperatureType.External;
            }
            else if (CodeName.EndsWith("DSP"))
            {
                TemperatureType = CodeTemperatureType.DSP;
            }
            else if (CodeName.EndsWith("PSU"))
            {
                TemperatureType = CodeTemperatureType.PSU;
            }
            else
            {
                throw new ArgumentException("Not legal Temperature Code : " + CodeName);
            }
        }

        /// <summary>
        /// Returns a clone of the given code with its attribute set to the combined MinMaxAvg. The
        /// assignment goes to the object Clone returned, not to the argument. The cast throws
        /// InvalidCastException if Clone returns anything other than a ParameterCode, and a null
        /// argument throws NullReferenceException.
        /// </summary>
        public static ParameterCode GetParameterForAllAttributes(ParameterCode Parameter)
        {
            ParameterCode CodeToReturn = (ParameterCode)Parameter.Clone();
            CodeToReturn.ParameterAttribute = CodesAttribute.MinMaxAvg;
            return CodeToReturn;
        }

      
    }
}

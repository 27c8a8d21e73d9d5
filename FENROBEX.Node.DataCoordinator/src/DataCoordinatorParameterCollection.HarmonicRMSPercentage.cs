/*
 * Builds the sets of harmonic RMS-percentage parameter codes for voltage and current channels. One
 * method produces cycle-based codes for the voltage phases, neutral and line-to-line pairs, plus
 * current channels. The other produces Class A group codes for the same voltage channels and, only
 * when its flag is set, the matching current channels. Each method creates a new HashSet, fills it
 * with SingleHarmonicCode instances that all take the caller's CodesAttribute, Percent units and
 * arithmetic averaging, and returns it. Neither method reads or writes shared state, so they can
 * be called in any order and any number of times.
 */
namespace FENROBEX.Node.DataCoordinator
{
    using FENROBEX.Server.Common.Data.Codes;
    using System.Collections.Generic;

    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Adds fifteen codes: seven voltage (V1, V2, V3, VN, V12, V23, V31) and eight current,
        /// including an I5/L5 channel that the Class A method does not produce. Every code uses
        /// group RMSHarmonicPercent, computation BinaryCycleBasedHarmonic and aggregation Base.
        /// Only the name, channel type, phase and voltage/current kind vary between blocks.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicRMSPercentageCodesCycleBase(CodesAttribute Att)
        {
            // A fresh set per call lets callers change the result without affecting later calls.
            // An Add that compares equal to an existing entry is ignored, so the final count
            // depends on how ParameterCode defines equality.
            HashSet<ParameterCode> p = new HashSet<ParameterCode>();
            // cd is reused by every block and must be reassigned before each constructor call. A
            // copied block that skipped the reassignment would inherit the previous channel type
            // while carrying a different phase.
            BinaryBasedBasicCodesType cd = BinaryBasedBasicCodesType.V1;


            // The positional arguments pass, in order, the name, group, channel type, attribute,
            // unit, phase, computation type, voltage/current kind and aggregation. The trailing -1
            // and the Arithmetic averaging are the same in every code built in this file.
            SingleHarmonicCode c1 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V1, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            // Codes are added in block order, but HashSet does not guarantee that enumeration
            // follows insertion order.
            p.Add(c1);

            // Each later block repeats the same pattern: reassign cd, construct the code with the
            // phase whose suffix matches cd, then Add it.
            cd = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode c2 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V2, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c2);

            cd = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode c3 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V3, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c3);

            // The neutral voltage pairs channel type VN with phase LN.
            cd = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode c4 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_VN, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c4);

            // The three line-to-line voltages follow, pairing V12, V23 and V31 with phases L12,
            // L23 and L31.
            cd = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode c5 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V12, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c5);

            cd = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode c6 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V23, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c6);

            cd = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode c7 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V31, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c7);

            //Current
            cd = BinaryBasedBasicCodesType.I1;
            // Current codes differ from the voltage codes only in CodesVoltageCurrentType.Current
            // and the I-prefixed channel types. The remaining arguments are unchanged.
            SingleHarmonicCode c8 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I1, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c8);

            cd = BinaryBasedBasicCodesType.I3;
            SingleHarmonicCode c9 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I2, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c9);

            cd = BinaryBasedBasicCodesType.I2;
            SingleHarmonicCode c10 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I3, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c10);

            cd = BinaryBasedBasicCodesType.IN;
            SingleHarmonicCode c11 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_IN, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c11);

            cd = BinaryBasedBasicCodesType.I5;
            // This I5 code with phase L5 has no counterpart among the voltage codes or in the
            // Class A set.
            SingleHarmonicCode c15 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I5, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L5, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c15);

            cd = BinaryBasedBasicCodesType.I12;
            // The line-to-line current codes mirror the voltage pairs, matching I12, I23 and I31
            // with L12, L23 and L31.
            SingleHarmonicCode c12 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I12, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c12);

            cd = BinaryBasedBasicCodesType.I23;
            SingleHarmonicCode c13 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I23, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c13);

            cd = BinaryBasedBasicCodesType.I31;
            SingleHarmonicCode c14 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I31, CodesGroup.RMSHarmonicPercent,
                 cd, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryCycleBasedHarmonic,
                 CodesVoltageCurrentType.Current, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            p.Add(c14);
            // The method has no parameter that changes which codes are built, so every call adds
            // the same fifteen codes, differing only in the Att each one receives.
            return p;
        }

        /// <summary>
        /// Builds the Class A group variant. Names are literal strings ending in _CLASSA, the group
        /// is RMSHarmonicPercentGroup, the computation is BinaryClassABasedHarmonic and the
        /// aggregation is BaseClassA. IsClassACurrentNeeded decides only whether current codes are
        /// added. For example, false yields seven voltage additions (V1, V2, V3, VN, V12, V23,
        /// V31), while true yields those plus seven current additions, fourteen in all.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicGroupRMSPercentageCodesClassABase(
            CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // As in the cycle-based method, a new set is built per call, and codes that compare
            // equal collapse into one entry.
            HashSet<ParameterCode> p = new HashSet<ParameterCode>();
            BinaryBasedBasicCodesType cd = BinaryBasedBasicCodesType.V1;

            // The voltage codes are added unconditionally, before the flag is checked.
            SingleHarmonicCode c1 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V1_CLASSA",
                CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L1,
                CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            p.Add(c1);

            cd = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode c2 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V2_CLASSA",
                CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L2,
                CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            p.Add(c2);

            cd = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode c3 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V3_CLASSA",
                CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L3,
                CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            p.Add(c3);

            cd = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode c4 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_VN_CLASSA",
                CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.LN,
                CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            p.Add(c4);

            cd = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode c5 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V12_CLASSA",
                CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L12,
                CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            p.Add(c5);

            cd = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode c6 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V23_CLASSA",
                CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L23,
                CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            p.Add(c6);

            cd = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode c7 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V31_CLASSA",
                CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L31,
                CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            p.Add(c7);

            //Current
            if (IsClassACurrentNeeded)
            {
                // This is reached only when IsClassACurrentNeeded is true. The current list covers
                // I1, I2, I3, IN and the three line-to-line pairs, with no I5 entry as in the
                // cycle-based set.
                cd = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode c8 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I1_CLASSA",
                    CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L1,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                p.Add(c8);

                cd = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode c9 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I2_CLASSA",
                    CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L2,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                p.Add(c9);

                cd = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode c10 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I3_CLASSA",
                    CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L3,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                p.Add(c10);

                cd = BinaryBasedBasicCodesType.IN;
                SingleHarmonicCode c11 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_IN_CLASSA",
                    CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.LN,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                p.Add(c11);

                cd = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode c12 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I12_CLASSA",
                    CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L12,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                p.Add(c12);

                cd = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode c13 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I23_CLASSA",
                    CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L23,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                p.Add(c13);

                cd = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode c14 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I31_CLASSA",
                    CodesGroup.RMSHarmonicPercentGroup, cd, Att, CodesQuantityUnit.Percent, CodesPhase.L31,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                p.Add(c14);
            }
            // With the flag false, the if block is skipped and cd still holds V31 here. That has
            // no effect, because cd is not read after the last constructor.
            return p;
        }
    }
}

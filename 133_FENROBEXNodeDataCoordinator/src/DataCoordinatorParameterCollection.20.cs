namespace FENROBEX.Node.DataCoordinator
{
    using FENROBEX.Server.Common.Data.Codes;
    using System.Collections.Generic;

    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Builds a new set on every call, so callers own it and can change it freely. It holds 15
        /// codes: seven voltage codes and eight current codes. The aggregation used is
        /// ThreeSecondAggregated, not a Class A type, and that is what keeps these codes apart from
        /// the Class A set below.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicRMSPercentageCodesCycleBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> p = new HashSet<ParameterCode>();
            // cd is reassigned before each code is built. Each code is given the binary type for
            // its own phase, so keep each assignment next to the constructor that reads it.
            BinaryBasedBasicCodesType cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE1_NULL;


            // Att is passed unchanged to every code in the set, so all codes share the same
            // attribute instance or the same null.
            SingleHarmonicCode c1 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V1, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEA, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSecondAggregated);
            // HashSet.Add returns false and drops an element the set already holds by its
            // equality. The return value is not checked, so the final count depends on
            // ParameterCode equality keeping these codes distinct.
            p.Add(c1);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE2_NULL;
            SingleHarmonicCode c2 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V2, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEB, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c2);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE3_NULL;
            SingleHarmonicCode c3 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V3, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEC, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c3);

            // The neutral voltage code maps to PHASEN and uses the N suffix in both its name and
            // its binary type.
            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGEN_NULL;
            SingleHarmonicCode c4 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_VN, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEN, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c4);

            // Line-pair codes follow the 12, 23, 31 order, mapped to PHASEAB, PHASEBC and PHASECA,
            // so the 31 pair maps to PHASECA.
            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE12_NULL;
            SingleHarmonicCode c5 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V12, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEAB, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c5);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE23_NULL;
            SingleHarmonicCode c6 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V23, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEBC, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c6);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE31_NULL;
            SingleHarmonicCode c7 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_V31, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASECA, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c7);

            //Current
            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE1_NULL;
            SingleHarmonicCode c8 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I1, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEA, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c8);

            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE2_NULL;
            SingleHarmonicCode c9 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I2, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEB, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c9);

            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE3_NULL;
            SingleHarmonicCode c10 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I3, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEC, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c10);

            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGEN_NULL;
            SingleHarmonicCode c11 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_IN, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEN, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c11);

            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE5_NULL;
            // This is the only code here with the PHASEABC phase and the only current code with no
            // matching voltage code. It is also the only one with no Class A counterpart. Adding
            // it after IN changes no ordering, because a HashSet keeps no insertion order.
            SingleHarmonicCode c15 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I5, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEABC, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c15);

            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE12_NULL;
            SingleHarmonicCode c12 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I12, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEAB, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c12);

            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE23_NULL;
            SingleHarmonicCode c13 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I23, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEBC, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c13);

            cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE31_NULL;
            SingleHarmonicCode c14 = new SingleHarmonicCode(HARMONIC_RMSPERCENT_I31, CodesGroup.HARMONIC_RMSPERCENT,
                 cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASECA, CodesComputationType.RMSPERCENT,
                 CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSecondAggregated);
            p.Add(c14);
            // The set returned has all 15 codes unless equality merged some of them.
            return p;
        }

        /// <summary>
        /// Builds a new set on every call. It holds seven voltage codes, plus seven current codes
        /// only when IsClassACurrentNeeded is true. That gives 7 or 14 codes, with no PHASEABC
        /// current code. The Class A voltage codes are always included, whatever the flag.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicGroupRMSPercentageCodesClassABase(
            CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            HashSet<ParameterCode> p = new HashSet<ParameterCode>();
            // These reuse the same BinaryBasedBasicCodesType values as the cycle-based set. A
            // Class A code and a cycle code differ only in name, group, computation type and
            // aggregation type, so those fields must stay distinct.
            BinaryBasedBasicCodesType cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE1_NULL;

            // Names here are string literals, while the cycle-based set uses named constants.
            // Renaming the constants in one place will not touch these names.
            SingleHarmonicCode c1 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V1_CLASSA",
                CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEA,
                CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Voltage, CodesAggregationType.ClassAThreeSecondAggregated);
            p.Add(c1);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE2_NULL;
            SingleHarmonicCode c2 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V2_CLASSA",
                CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEB,
                CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Voltage, CodesAggregationType.ClassAThreeSecondAggregated);
            p.Add(c2);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE3_NULL;
            SingleHarmonicCode c3 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V3_CLASSA",
                CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEC,
                CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Voltage, CodesAggregationType.ClassAThreeSecondAggregated);
            p.Add(c3);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGEN_NULL;
            SingleHarmonicCode c4 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_VN_CLASSA",
                CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEN,
                CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Voltage, CodesAggregationType.ClassAThreeSecondAggregated);
            p.Add(c4);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE12_NULL;
            SingleHarmonicCode c5 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V12_CLASSA",
                CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEAB,
                CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Voltage, CodesAggregationType.ClassAThreeSecondAggregated);
            p.Add(c5);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE23_NULL;
            SingleHarmonicCode c6 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V23_CLASSA",
                CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASEBC,
                CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Voltage, CodesAggregationType.ClassAThreeSecondAggregated);
            p.Add(c6);

            cd = BinaryBasedBasicCodesType.ELECTRIC_VRMSPERCENTAGE31_NULL;
            SingleHarmonicCode c7 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_V31_CLASSA",
                CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.HARMONICPERCENT, CodesPhase.PHASECA,
                CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Voltage, CodesAggregationType.ClassAThreeSecondAggregated);
            p.Add(c7);

            //Current
            if (IsClassACurrentNeeded)
            {
                cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE1_NULL;
                SingleHarmonicCode c8 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I1_CLASSA",
                    CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEA,
                    CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ClassAThreeSecondAggregated);
                p.Add(c8);

                cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE2_NULL;
                SingleHarmonicCode c9 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I2_CLASSA",
                    CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEB,
                    CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ClassAThreeSecondAggregated);
                p.Add(c9);

                cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE3_NULL;
                SingleHarmonicCode c10 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I3_CLASSA",
                    CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEC,
                    CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ClassAThreeSecondAggregated);
                p.Add(c10);

                cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGEN_NULL;
                SingleHarmonicCode c11 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_IN_CLASSA",
                    CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEN,
                    CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ClassAThreeSecondAggregated);
                p.Add(c11);

                cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE12_NULL;
                SingleHarmonicCode c12 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I12_CLASSA",
                    CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEAB,
                    CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ClassAThreeSecondAggregated);
                p.Add(c12);

                cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE23_NULL;
                SingleHarmonicCode c13 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I23_CLASSA",
                    CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASEBC,
                    CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ClassAThreeSecondAggregated);
                p.Add(c13);

                cd = BinaryBasedBasicCodesType.ELECTRIC_IRMSPERCENTAGE31_NULL;
                SingleHarmonicCode c14 = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_I31_CLASSA",
                    CodesGroup.HARMONIC_GROUPRMSPERCENT, cd, Att, CodesQuantityUnit.AMPERE, CodesPhase.PHASECA,
                    CodesComputationType.GROUPRMSPERCENT, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ClassAThreeSecondAggregated);
                p.Add(c14);
            }
            // The set returned holds 7 codes, or 14 when Class A current codes were requested.
            return p;
        }
    }
}

/*
 * Builds sets of ParameterCode descriptors for the data coordinator. It covers inter-harmonic
 * angle and phasor-angle codes per voltage and current channel, one code per digital input, and a
 * selector that merges inter-harmonic code sets chosen by boolean flags. Each builder allocates a
 * fresh HashSet, fills it with newly constructed codes and returns it, so no state is shared
 * between calls and the caller owns the result. GetInterHarmonicCodesAll joins the others through
 * UnionWith, calling the two angle builders here plus base, group and subgroup builders of the
 * same partial class. Every angle code here uses Radians, BinaryClassABasedHarmonic computation,
 * BaseClassA aggregation and arithmetic averaging.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {


        #region Harmonic Codes

        #region Interharmonic Codes

        /// <summary>
        /// Returns the inter-harmonic angle codes. The seven voltage channels (V1, V2, V3, VN, V12,
        /// V23, V31) are always included, and the seven matching current channels are added only
        /// when IsClassACurrentNeeded is true, giving up to 14 codes. Att is passed unchanged into
        /// every code, so one call yields codes that all share a single attribute, and a caller
        /// wanting several attributes has to call once per attribute.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicAngleCodes(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A new set is made per call. HashSet.Add ignores an element equal to one already
            // present, so codes that ParameterCode equality treats as the same would collapse into
            // one entry.
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            // binaryType is reassigned before each constructor call, so each code takes the binary
            // channel type set just above it. Removing or reordering an assignment would silently
            // give the next code the previous channel's type.
            BinaryBasedBasicCodesType binaryType = BinaryBasedBasicCodesType.V1;
            // Each voltage code pairs a binary channel with the same-named phase, here V1 with L1.
            // All codes in this method share group InterHarmonicAngle, unit Radians, aggregation
            // BaseClassA, the -1 argument and arithmetic averaging. They differ only in constant
            // name, binary type, phase and the voltage or current kind.
            SingleHarmonicCode code1 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_V1_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code1);

            binaryType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode code2 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_V2_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code2);

            binaryType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode code3 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_V3_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code3);

            binaryType = BinaryBasedBasicCodesType.VN;
            // The neutral channel VN maps to phase LN, the same phase the IN current code uses
            // further down.
            SingleHarmonicCode code4 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_VN_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code4);

            binaryType = BinaryBasedBasicCodesType.V12;
            // Line-to-line channels follow the same pattern: V12 goes with L12, V23 with L23 and
            // V31 with L31.
            SingleHarmonicCode code5 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_V12_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code5);

            binaryType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode code6 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_V23_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code6);

            binaryType = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode code7 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_V31_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code7);

            // Current codes are appended only under this flag. When it is false, the method
            // returns just the seven voltage codes.
            if (IsClassACurrentNeeded)
            {
                binaryType = BinaryBasedBasicCodesType.I1;
                // Current codes reuse exactly the phase values of the voltage codes (I1 with L1
                // through I31 with L31). They differ from their voltage counterparts only by
                // CodesVoltageCurrentType.Current, their own constant and their binary type, so
                // phase alone does not tell voltage and current entries apart.
                SingleHarmonicCode code8 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_I1_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code8);

                binaryType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode code9 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_I2_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code9);

                binaryType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode code10 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_I3_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code10);

                binaryType = BinaryBasedBasicCodesType.IN;
                // IN pairs with LN, matching VN on the voltage side.
                SingleHarmonicCode code11 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_IN_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code11);

                binaryType = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode code12 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_I12_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code12);

                binaryType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode code13 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_I23_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code13);

                binaryType = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode code14 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERANGLE_I31_CLASSA, CodesGroup.InterHarmonicAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code14);
            }

            // The set goes straight to the caller; GetInterHarmonicCodesAll merges it into its own
            // set with UnionWith.
            return codes;
        }

        /// <summary>
        /// Has the same channel layout and flag handling as GetInterHarmonicAngleCodes. Every code
        /// here is instead in group InterHarmonicPhasorsAngle and uses the
        /// HARMONIC_INTERPHASORANGLE constants. The two methods are parallel line for line, so
        /// adding or changing a channel in one leaves the other as it was unless it is edited too.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicPhasorAngleCodes(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A fresh set per call, independent of the one returned by GetInterHarmonicAngleCodes.
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType binaryType = BinaryBasedBasicCodesType.V1;
            // These are the seven voltage entries that are always included, each paired with its
            // same-named phase exactly as in the angle builder.
            SingleHarmonicCode code1 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_V1_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code1);

            binaryType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode code2 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_V2_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code2);

            binaryType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode code3 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_V3_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code3);

            binaryType = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode code4 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_VN_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code4);

            binaryType = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode code5 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_V12_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code5);

            binaryType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode code6 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_V23_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code6);

            binaryType = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode code7 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_V31_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            codes.Add(code7);

            // With the flag true, the set grows to up to 14 codes. The current entries again reuse
            // the L1, L2, L3, LN, L12, L23 and L31 phases and differ only by
            // CodesVoltageCurrentType.Current.
            if (IsClassACurrentNeeded)
            {
                binaryType = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode code8 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_I1_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA,-1,AvgCalculationType.Arithmetic);
                codes.Add(code8);

                binaryType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode code9 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_I2_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code9);

                binaryType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode code10 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_I3_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code10);

                binaryType = BinaryBasedBasicCodesType.IN;
                SingleHarmonicCode code11 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_IN_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code11);

                binaryType = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode code12 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_I12_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code12);

                binaryType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode code13 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_I23_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code13);

                binaryType = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode code14 = new SingleHarmonicCode(DataCoordinatorParameterCollection.HARMONIC_INTERPHASORANGLE_I31_CLASSA, CodesGroup.InterHarmonicPhasorsAngle, binaryType, Att, CodesQuantityUnit.Radians, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                codes.Add(code14);
            }

            // Returned for the caller to merge; nothing keeps a reference to it.
            return codes;
        }

        //GetInterHarmonicCodesAll
        private static HashSet<ParameterCode> GetInterHarmonicCodesAll(CodesAttribute Att, bool IsClassANeeded, bool IsInterHarmonicGroupNeeded, bool IsInterHarmonicSubGroupNeeded, bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded, bool IsInterHarmonicAngleNeeded)
        {
            // Collects codes from several builders into this one set. If IsClassANeeded is false,
            // no branch runs and an empty set is returned, whatever the other flags are.
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            // Every other flag is read only inside this block, so the group, subgroup, aggregation
            // and angle choices take effect only when IsClassANeeded is true.
            if (IsClassANeeded)
            {
                // The base inter-harmonic codes are added whenever IsClassANeeded is true. Att and
                // IsClassACurrentNeeded are forwarded unchanged to every builder called from this
                // method.
                codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicCodesClassABase(Att, IsClassACurrentNeeded));

                // The 3-second and 10-minute flags are independent, and both true adds both sets.
                // They are checked again inside the group and subgroup blocks, so one pair of
                // flags controls aggregation for base, group and subgroup codes alike.
                if (Is3SecAggregationNeeded)
                {
                    codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicCodes3SecAggregationBase(Att, IsClassACurrentNeeded));
                }
                if (Is10MinAggregationNeeded)
                {
                    codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicCodes10MinAggregationBase(Att, IsClassACurrentNeeded));
                }

                // Example: with IsClassANeeded, IsInterHarmonicGroupNeeded and
                // Is3SecAggregationNeeded true and the rest false, the set is the union of four
                // builders: base, base 3-second, group and group 3-second.
                if (IsInterHarmonicGroupNeeded == true)
                {
                    codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicGroupCodesClassABase(Att, IsClassACurrentNeeded));
                    // The group aggregation sets are added only when the group flag is set, even
                    // if the matching aggregation flag is true.
                    if (Is3SecAggregationNeeded)
                    {
                        codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicGroupCodes3SecAggregationBase(Att, IsClassACurrentNeeded));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicGroupCodes10MinAggregationBase(Att, IsClassACurrentNeeded));
                    }
                }
                // Subgroup selection does not depend on the group flag. Both may be true, and
                // their sets are merged into the same result.
                if (IsInterHarmonicSubGroupNeeded == true)
                {
                    // The subgroup codes follow the same pattern as the group block: the base set
                    // first, then optional 3-second and 10-minute sets.
                    codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicSubGroupCodesClassABase(Att, IsClassACurrentNeeded));
                    if (Is3SecAggregationNeeded)
                    {
                        codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicSubGroupCodes3SecAggregationBase(Att, IsClassACurrentNeeded));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicSubGroupCodes10MinAggregationBase(Att, IsClassACurrentNeeded));
                    }
                }
                // This one flag adds both the angle set and the phasor-angle set. Neither
                // aggregation flag affects them, because those two builders create only BaseClassA
                // codes.
                if (IsInterHarmonicAngleNeeded)
                {
                    // UnionWith adds only elements not already present. The order of these unions
                    // therefore does not change membership; it only decides which of two equal
                    // instances is kept, namely the earlier one.
                    codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicAngleCodes(Att, IsClassACurrentNeeded));
                    codes.UnionWith(DataCoordinatorParameterCollection.GetInterHarmonicPhasorAngleCodes(Att, IsClassACurrentNeeded));
                }
            }

            // The merged set is new on every call. It is empty when IsClassANeeded is false.
            return codes;
        }
        #endregion

        #endregion

        #region I/O Codes

        /// <summary>
        /// Builds 31 digital input codes, numbered 0 through 30. Unlike the inter-harmonic
        /// builders, it takes no parameters and always uses CodesAttribute.Base.
        /// </summary>
        private static HashSet<ParameterCode> GetDigitalInputIOCode()
        {
            // A new set is made per call, so repeated calls give separate collections with equal
            // contents.
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            // i runs from 0 up to and including 30, because the bound 31 is exclusive.
            for (int i = 0; i < 31; i++)
            {
                // The name is the prefix plus the decimal index, so i = 7 gives IO_DIGITALINPUT_7.
                // The same i is passed as the integer argument after CodeIOType.DigitalInput, so
                // the name suffix and that argument always agree. The unit is Bool and the
                // computation type is IO.
                IOCode code = new IOCode("IO_DIGITALINPUT_" + i, CodesGroup.DigitalInput, BinaryBasedBasicCodesType.IODigitalInput, CodesAttribute.Base
                    , CodesQuantityUnit.Bool, CodesComputationType.IO, CodeIOType.DigitalInput, i,AvgCalculationType.Arithmetic);
                // Each index yields a distinct name, so unless ParameterCode equality ignores
                // names, all 31 codes remain in the set.
                codes.Add(code);
            }

            return codes;
        }

        #endregion

    }
}

/*
 * Builds the fixed reactive-power parameter codes for the partial
 * DataCoordinatorParameterCollection class, using three private builders: three-second aggregates,
 * ten-minute aggregates, and per-cycle fundamental values. Each builder takes a CodesAttribute and
 * constructs eight VoltageCurrentCode objects: three phases, neutral, three line pairs and a
 * total. It returns them in a new HashSet of ParameterCode. The builders share no state and can be
 * called in any order. Each call allocates fresh code objects, so two calls with the same
 * attribute yield separate sets.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common;
using FENROBEX.Logger;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Gets the reactive power codes3 sec aggregation base.
        /// </summary>
        /// <param name="Att">The att.</param>
        private static HashSet<ParameterCode> GetReactivePowerCodes3SecAggregationBase(CodesAttribute Att)
        {
            // Callers can change one returned set without affecting a set from another call.
            // Because this is a HashSet, a code that ParameterCode's equality treats as equal to
            // one already added is not stored twice. The count is eight only when all eight codes
            // compare unequal.
            HashSet<ParameterCode> codecheckList = new HashSet<ParameterCode>();

            // Binarycode is one local reused for all eight codes. It is reassigned before each
            // constructor so the binary type passed in matches that code's CodesPhase, for example
            // V2I2 with L2 and V12I12 with L12. A constructor placed above its reassignment would
            // take the previous code's binary type.
            BinaryBasedBasicCodesType Binarycode = BinaryBasedBasicCodesType.V1I1;
            Binarycode = BinaryBasedBasicCodesType.V1I1;
            // All three-second codes share the group, the VAr unit, BinaryClassABased computation,
            // voltage-and-current input, all harmonics and arithmetic averaging. Only the name,
            // binary type and phase change from one code to the next. Att is forwarded unchanged
            // to every code, and this method does not check it for null.
            VoltageCurrentCode codeL1 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L1_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL1);

            Binarycode = BinaryBasedBasicCodesType.V2I2;

            VoltageCurrentCode codeL2 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L2_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL2);

            Binarycode = BinaryBasedBasicCodesType.V3I3;

            VoltageCurrentCode codeL3 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L3_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL3);

            // The neutral entry follows the phase pattern, pairing VNIN with CodesPhase.LN under a
            // name ending in LN_CLASSA.
            Binarycode = BinaryBasedBasicCodesType.VNIN;

            VoltageCurrentCode codeLN = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_LN_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeLN);

            // The three line-pair codes L12, L23 and L31 use combined binary types such as V12I12.
            // Each keeps the same digit order in its binary type, its phase and its name.
            Binarycode = BinaryBasedBasicCodesType.V12I12;

            VoltageCurrentCode codeL12 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L12_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL12);

            Binarycode = BinaryBasedBasicCodesType.V23I23;

            VoltageCurrentCode codeL23 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L23_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL23);

            Binarycode = BinaryBasedBasicCodesType.V31I31;

            VoltageCurrentCode codeL31 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L31_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL31);

            // The total is the only code whose binary type, V123I123, names all three digits. Its
            // phase is CodesPhase.L123TopologyDependent, and its name ends in TOTAL rather than a
            // phase label.
            Binarycode = BinaryBasedBasicCodesType.V123I123;

            VoltageCurrentCode codeTOTAL = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeTOTAL);

            // Nothing is cached, so every call repeats all eight constructions and returns a set
            // the caller owns.
            return codecheckList;
        }

        /// <summary>
        /// Gets the reactive power codes10 min base.
        /// </summary>
        /// <param name="Att">The att.</param>
        private static HashSet<ParameterCode> GetReactivePowerCodes10MinBase(CodesAttribute Att)
        {
            // This builder covers the same eight phases in the same order as the three-second
            // builder. Adding a phase to one builder but not the other would leave the two
            // aggregation sets with different members.
            HashSet<ParameterCode> codecheckList = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType Binarycode = BinaryBasedBasicCodesType.V1I1;
            Binarycode = BinaryBasedBasicCodesType.V1I1;
            // Names use the REACTIVEPOWER_10MINAGGREGATION prefix and keep the _CLASSA suffix.
            // Each name therefore matches its three-second counterpart after the prefix; for
            // example, both end in L1_CLASSA.
            VoltageCurrentCode codeL1 = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L1_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL1);


            Binarycode = BinaryBasedBasicCodesType.V2I2;

            VoltageCurrentCode codeL2 = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L2_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL2);

            Binarycode = BinaryBasedBasicCodesType.V3I3;

            VoltageCurrentCode codeL3 = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L3_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL3);

            // VNIN is assigned immediately before the neutral constructor. This ensures the LN
            // code receives the neutral binary type rather than V3I3 left over from the step
            // above.
            Binarycode = BinaryBasedBasicCodesType.VNIN;
            VoltageCurrentCode codeLN = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_LN_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeLN);

            Binarycode = BinaryBasedBasicCodesType.V12I12;

            VoltageCurrentCode codeL12 = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L12_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL12);

            Binarycode = BinaryBasedBasicCodesType.V23I23;

            VoltageCurrentCode codeL23 = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L23_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL23);

            Binarycode = BinaryBasedBasicCodesType.V31I31;

            VoltageCurrentCode codeL31 = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L31_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL31);

            Binarycode = BinaryBasedBasicCodesType.V123I123;

            // The last argument, AvgCalculationType.Arithmetic, is the same across all three builders.
            // Only CodesAggregationType separates the three-second codes from the ten-minute
            // codes.
            VoltageCurrentCode codeTOTAL = new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            // The total is added last, after the three phase codes, the neutral code and the three
            // line-pair codes. That makes eight entries when none compare equal.
            codecheckList.Add(codeTOTAL);

            return codecheckList;
        }

        /// <summary>
        /// Gets the reactive power fundamental codes cycle base.
        /// </summary>
        /// <param name="Att">The att.</param>
        private static HashSet<ParameterCode> GetReactivePowerFundamentalCodesCycleBase(CodesAttribute Att)
        {
            // Per-cycle fundamental codes are collected in a new set, as in the two aggregation
            // builders.
            HashSet<ParameterCode> codecheckList = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType Binarycode = BinaryBasedBasicCodesType.V1I1;
            Binarycode = BinaryBasedBasicCodesType.V1I1;
            // These codes differ from the aggregation codes in three arguments. Computation is
            // BinaryCycleBased instead of BinaryClassABased, harmonics are
            // CodeHarmonicsInCalculation.Fundamental instead of All, and aggregation is
            // CodesAggregationType.Base instead of a time window. Their names also drop the
            // aggregation part and the _CLASSA suffix, as in REACTIVEPOWER_FUNDAMENTAL_L1.
            VoltageCurrentCode codeL1 = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L1", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL1);

            Binarycode = BinaryBasedBasicCodesType.V2I2;

            VoltageCurrentCode codeL2 = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L2", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL2);

            Binarycode = BinaryBasedBasicCodesType.V3I3;
            VoltageCurrentCode codeL3 = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L3", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL3);

            // As in the other builders, the binary type is switched to VNIN just before the
            // neutral code is built.
            Binarycode = BinaryBasedBasicCodesType.VNIN;
            VoltageCurrentCode codeLN = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_LN", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeLN);

            Binarycode = BinaryBasedBasicCodesType.V12I12;

            VoltageCurrentCode codeL12 = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L12", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL12);

            Binarycode = BinaryBasedBasicCodesType.V23I23;

            VoltageCurrentCode codeL23 = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L23", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL23);


            // V31I31 is set directly before the L31 constructor. Without this step the L31 code
            // would receive V23I23 from the pair above.
            Binarycode = BinaryBasedBasicCodesType.V31I31;
            VoltageCurrentCode codeL31 = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L31", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeL31);

            Binarycode = BinaryBasedBasicCodesType.V123I123;
            // The fundamental total uses the same V123I123 and L123TopologyDependent pairing as
            // the aggregated totals. Only the computation, harmonics and aggregation arguments
            // change.
            VoltageCurrentCode codeTOTAL = new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_TOTAL", CodesGroup.ReactivePower, Binarycode, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            codecheckList.Add(codeTOTAL);

            // The returned set covers the same phases as the two aggregation builders. The three
            // builders differ in their settings, not in which phases, pairs and total they
            // include.
            return codecheckList;
        }
    }

}

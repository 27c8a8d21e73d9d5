using System.Collections.Generic;
using FENROBEX.Node.Common.Profile;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.SqlHistorical;

namespace FENROBEX.Node.DataCoordinator
{
    public static class DataCoordinatorParameterCollection
    {
        #region HARMONICS Codes

        #region 1. HARMONIC_GROUPRMS
        // HARMONIC GROUPRMS
        private static HashSet<ParameterCode> GetHarmonicGroupRMSCodesClassABase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A fresh set is built on each call, so callers may modify the result without
            // affecting later calls. Whether two codes count as duplicates depends on
            // ParameterCode's equality, not on insertion order.
            var ret = new HashSet<ParameterCode>();

            // Each code takes its own binary slot. Voltages use slots 0–3 and 5–7, and currents
            // use 9–12 and 14–16, so slots 4, 8 and 13 are never assigned here. The 3-second set
            // reuses these same slot numbers for the same phases. Keep both tables in step when
            // changing a slot.
            var tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary0;
            // The -1 argument and AvgCalculationType.RMS are passed identically to every code in
            // both methods. Each code differs only in name, binary slot, unit, phase and
            // voltage/current type.
            ParameterCode tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V1_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.A, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary1;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V2_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.B, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary2;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V3_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.C, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary3;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_VN_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.N, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary5;
            // The line-to-line voltages start at slot 5, not 4. The gap after the neutral slot is
            // part of the numbering and must be kept when adding codes.
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V12_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.AB, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary6;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V23_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.BC, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary7;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V31_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.CA, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // When the flag is false, no current code is created. The caller then receives the
            // voltage-only set and must not expect I1..I31 entries.
            if (IsClassACurrentNeeded)
            {
                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary9;
                // Currents repeat the voltage phase list, including N and the line-to-line pairs
                // AB, BC and CA, with AMPERE and CURRENT in place of VOLT and VOLTAGE.
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I1_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.A, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary10;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I2_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.B, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary11;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I3_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.C, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary12;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_IN_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.N, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary14;
                // The line-to-line currents start at slot 14, not 13, matching the one-slot gap
                // the voltages leave after their neutral.
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I12_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.AB, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary15;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I23_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.BC, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary16;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I31_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.CA, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d10MIN, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);
            }

            // Returns 7 codes, or 14 when currents are requested. The result is never null or
            // empty.
            return ret; 
        }

        #endregion

        #region 2. 3 Sec Aggregation

        /// <summary>
        /// Mirrors GetHarmonicGroupRMSCodesClassABase one for one. The only differences are the
        /// "_3SECAGGREGATION" infix in each name and CodesAggregationType.d3SECAGGREGATION in place
        /// of d10MIN. Every phase, unit and slot matches the 10-minute set, so a change to one
        /// method must be repeated in the other or the two sets drift apart.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicGroupRMSCodes3SecAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            var ret = new HashSet<ParameterCode>();

            var tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary0;
            // The name strings differ from the 10-minute set only by the "_3SECAGGREGATION" infix.
            // If names are used as keys, the two sets must stay distinct through this infix.
            ParameterCode tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V1_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.A, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary1;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V2_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.B, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary2;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V3_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.C, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary3;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_VN_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.N, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary5;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V12_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.AB, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary6;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V23_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.BC, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary7;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V31_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.VOLT, CodesPhase.CA, CodesComputationType.ACTUAL, CodesVoltageCurrentType.VOLTAGE, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // Same rule as the 10-minute set: without the flag, only the seven voltage codes are
            // returned.
            if (IsClassACurrentNeeded)
            {
                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary9;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I1_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.A, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary10;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I2_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.B, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary11;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I3_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.C, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary12;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_IN_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.N, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary14;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I12_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.AB, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary15;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I23_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.BC, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.UnitDependentParameter_Binary16;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I31_CLASSA", CodesGroup.HARMONIC_GROUPRMS, tmpBinaryType, Att, CodesQuantityUnit.AMPERE, CodesPhase.CA, CodesComputationType.ACTUAL, CodesVoltageCurrentType.CURRENT, CodesAggregationType.d3SECAGGREGATION, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);
            }
            return ret;
        }

        #endregion
        #endregion
    }
}

/*
 * Builds, for a given interval attribute, the power-factor codes of the fundamental for Class A
 * binary data, in three variants: the Class A base values, a 3-second aggregation and a 10-minute
 * aggregation. Each of the three private static builders creates eight VoltageCurrentCode objects,
 * one per phase or phase pair: L1, L2, L3, LN, L12, L23, L31 and a topology-dependent total. The
 * builders share no state, and each call returns a new HashSet filled with new code objects. They
 * differ only in the aggregation part of the code name and in the CodesAggregationType argument.
 * The group, the PF unit, the computation type, the voltage-and-current type, the fundamental and
 * the RMS averaging are the same in every entry.
 */
namespace FENROBEX.Node.DataCoordinator
{
	using System.Collections.Generic;

	using FENROBEX.Server.Common.Data.Codes;

	/// <summary>
	/// Liefert verschiedene Parameter-Kollektionen.
	/// </summary>
	public static partial class DataCoordinatorParameterCollection 
	{
		/// <summary>
		/// Liefert die HashMenge der BinaryBasedBasicCodes bzgl. der Spannungen/Ströme eines Szenarios, falls es sich um 
		/// die Codes bzgl. "Grundschwingungs-Leistungsfaktor" (fundamental power factor) der Klasse A handelt.
		/// </summary>
		/// <param name="Att">CodesAttribute def. das Messintervall.</param>
		/// <returns>HashSet-Menge der VoltageCurrentCode's.</returns>
		private static HashSet<ParameterCode> GetPowerFactorFundamentalCodesClassABase(CodesAttribute Att)
		{
			// A fresh set is created on each call, so a caller that changes the returned set does
			// not affect the result of any later call.
			var codes = new HashSet<ParameterCode>();

			// The basic-codes type names the voltage and current channel pair for the entry, and
			// it always matches the CodesPhase given in the same constructor call: V1I1 goes with
			// L1, and V2I2 goes with L2.
			var type = BinaryBasedBasicCodesType.V1I1;
			// Att is handed unchanged to every code, and no null check is made here, so the
			// interval of all eight entries comes only from the caller.
			// CodesAggregationType.BaseClassA marks these entries as the unaggregated Class A
			// values, in contrast to the two methods below.
			var code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L1_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			// The set keeps a reference to this object, so assigning a new object to code
			// afterwards leaves this entry in the set unchanged.
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V2I2;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L2_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V3I3;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L3_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			codes.Add(code);

			// The neutral entry uses the same pattern, pairing VNIN with CodesPhase.LN.
			type = BinaryBasedBasicCodesType.VNIN;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_LN_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			codes.Add(code);

			// The next three entries cover the phase pairs L12, L23 and L31, each matched with the
			// type that pairs the same voltages and currents, for example V12I12 with L12.
			type = BinaryBasedBasicCodesType.V12I12;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L12_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V23I23;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L23_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V31I31;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L31_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			codes.Add(code);

			// The total entry breaks the per-phase naming pattern. Its name uses TOTAL, its type
			// is V123I123, and its phase is L123TopologyDependent rather than a fixed phase.
			type = BinaryBasedBasicCodesType.V123I123;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_TOTAL_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
			codes.Add(code);

			// The caller gets the eight codes built above. Whether the set holds all eight depends
			// on how ParameterCode defines equality, because HashSet drops any entry it finds
			// equal to one it already holds.
			return codes;
		}

		/// <summary>
		/// Liefert die HashMenge der BinaryBasedBasicCodes bzgl. der Spannungen/Ströme eines Szenarios, falls es sich um 
		/// die Codes bzgl. "Grundschwingungs-Leistungsfaktor" (fundamental power factor) der Klasse A handelt. 3-Sekunden-Aggregation
		/// </summary>
		/// <param name="Att">CodesAttribute def. das Messintervall.</param>
		/// <returns>HashSet-Menge der VoltageCurrentCode's.</returns>
		private static HashSet<ParameterCode> GetPowerFactorFundamentalCodes3SecAggregationBase(CodesAttribute Att)
		{
			// This method builds the same eight phase entries, in the same order, as the Class A
			// base method. Only the name infix 3SECAGGREGATION and
			// CodesAggregationType.ThreeSeconds differ, so a change to a phase entry in one
			// builder must be repeated in the other two to keep them parallel.
			var codes = new HashSet<ParameterCode>();

			var type = BinaryBasedBasicCodesType.V1I1;
			// Example of the name pattern: for L1 the name is the prefix POWERFACTOR_FUNDAMENTAL,
			// then 3SECAGGREGATION, then the phase L1, then CLASSA.
			var code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_L1_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V2I2;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_L2_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V3I3;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_L3_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.VNIN;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_LN_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V12I12;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_L12_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V23I23;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_L23_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V31I31;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_L31_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V123I123;
			// As in the base method, the total entry uses TOTAL as its phase part and is paired
			// with L123TopologyDependent.
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
			codes.Add(code);

			// Each call returns a new set built only from Att and the constant arguments above.
			return codes;
		}


	/// <summary>
	/// Liefert die HashMenge der BinaryBasedBasicCodes bzgl. der Spannungen/Ströme eines Szenarios, falls es sich um 
	/// die Codes bzgl. "Grundschwingungs-Leistungsfaktor" (fundamental power factor) der Klasse A handelt. 10-Minuten-Aggregation
	/// </summary>
	/// <param name="Att">CodesAttribute def. das Messintervall.</param>
	/// <returns>HashSet-Menge der VoltageCurrentCode's.</returns>
	private static HashSet<ParameterCode> GetPowerFactorFundamentalCodes10MinBase(CodesAttribute Att)
		{
			// This is the third parallel builder, differing from the others only in the
			// 10MINAGGREGATION infix and CodesAggregationType.TenMinutes.
			var codes = new HashSet<ParameterCode>();

			var type = BinaryBasedBasicCodesType.V1I1;
			// The interval attribute Att is separate from the aggregation type. Every entry gets
			// both the caller's Att and the fixed TenMinutes aggregation.
			var code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_L1_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V2I2;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_L2_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V3I3;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_L3_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.VNIN;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_LN_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V12I12;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_L12_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V23I23;
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_L23_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V31I31;
			// Example: the L31 entry is named with the prefix POWERFACTOR_FUNDAMENTAL, then
			// 10MINAGGREGATION, L31 and CLASSA. It is paired with V31I31 and CodesPhase.L31.
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_L31_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			type = BinaryBasedBasicCodesType.V123I123;
			// The total entry again uses V123I123 with the topology-dependent phase, so all three
			// builders end with the same kind of total entry.
			code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.PowerFactor, type, Att, CodesQuantityUnit.PF, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
			codes.Add(code);

			// The result holds the 10-minute counterparts of the eight Class A base codes, with
			// names that differ only in the infix.
			return codes;
		}
	}
}

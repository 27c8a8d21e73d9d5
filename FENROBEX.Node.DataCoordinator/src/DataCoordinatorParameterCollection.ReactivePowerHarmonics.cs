/*
 * Builds the catalogue of reactive-power parameter definitions, in VAr, for three aggregation
 * levels: per-cycle, class A base, and three-second class A. Each private method creates a new
 * HashSet, adds eight VoltageCurrentCode entries and returns it. The eight entries are phases L1,
 * L2, L3 and LN, the pairs L12, L23 and L31, and a total. The methods share no state, so they can
 * be called in any order and as often as needed. Every code gets the caller's CodesAttribute,
 * harmonics set to All and arithmetic averaging.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
	  
	  #region Reactive Power
	  /// <summary>
	  /// Returns the per-cycle set: each code uses BinaryCycleBased computation and Base
	  /// aggregation, and its name has no suffix, such as REACTIVEPOWER_L1. The Att argument is
	  /// passed unchanged into all eight constructors, so every code in the result carries the same
	  /// attribute object the caller supplied.
	  /// </summary>
	  private static HashSet<ParameterCode> GetReactivePowerHarmonicsCodesCycleBase(CodesAttribute Att)
        {
		// A fresh set is built on every call, so callers may modify the returned set without
		// affecting later calls.
		HashSet<ParameterCode> resultSet = new HashSet<ParameterCode>();
			
		// The constructor arguments follow one pattern in all three methods: name, group, binary
		// source pair, attribute, unit, phase, computation, voltage/current type, harmonics,
		// aggregation and averaging. Only the name, the source pair, the phase, the computation
		// and the aggregation vary between entries.
		VoltageCurrentCode q1 = new VoltageCurrentCode("REACTIVEPOWER_L1", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V1I1, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q1);
			
		VoltageCurrentCode q2 = new VoltageCurrentCode("REACTIVEPOWER_L2", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V2I2, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q2);
			
		VoltageCurrentCode q3 = new VoltageCurrentCode("REACTIVEPOWER_L3", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V3I3, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q3);
			
		// The neutral entry pairs VNIN with CodesPhase.LN, in the same form as the three line
		// phases.
		VoltageCurrentCode q4 = new VoltageCurrentCode("REACTIVEPOWER_LN", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.VNIN, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q4);
			
		// The three pair entries L12, L23 and L31 each use the matching V12I12, V23I23 or V31I31
		// source type, in rotating order.
		VoltageCurrentCode q5 = new VoltageCurrentCode("REACTIVEPOWER_L12", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V12I12, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q5);
			
		VoltageCurrentCode q6 = new VoltageCurrentCode("REACTIVEPOWER_L23", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V23I23, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q6);
			
		VoltageCurrentCode q7 = new VoltageCurrentCode("REACTIVEPOWER_L31", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V31I31, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q7);
			
		// The total entry is the only one that uses the combined V123I123 source and
		// CodesPhase.L123TopologyDependent instead of a single phase or pair value.
		VoltageCurrentCode q8 = new VoltageCurrentCode("REACTIVEPOWER_TOTAL", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V123I123, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
		resultSet.Add(q8);
			
		// The returned set holds whatever the eight Add calls accepted, because HashSet drops any
		// entry it considers equal to one already present.
		return resultSet;
	}
		
	/// <summary>
	/// Same eight phases as the per-cycle method, but each code uses BinaryClassABased computation
	/// and BaseClassA aggregation. Every name gets the suffix _CLASSA, so REACTIVEPOWER_L1 becomes
	/// REACTIVEPOWER_L1_CLASSA.
	/// </summary>
	private static HashSet<ParameterCode> GetReactivePowerHarmonicsCodesClassABase(CodesAttribute Att)
        {
		HashSet<ParameterCode> resultSet = new HashSet<ParameterCode>();
			
		// Apart from the name suffix, this entry differs from the per-cycle L1 entry only in its
		// computation type and aggregation type.
		VoltageCurrentCode q1 = new VoltageCurrentCode("REACTIVEPOWER_L1_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V1I1, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q1);
		
		VoltageCurrentCode q2 = new VoltageCurrentCode("REACTIVEPOWER_L2_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V2I2, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q2);
		
		VoltageCurrentCode q3 = new VoltageCurrentCode("REACTIVEPOWER_L3_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V3I3, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q3);
		
		VoltageCurrentCode q4 = new VoltageCurrentCode("REACTIVEPOWER_LN_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.VNIN, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q4);
		
		VoltageCurrentCode q5 = new VoltageCurrentCode("REACTIVEPOWER_L12_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V12I12, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q5);
		
		VoltageCurrentCode q6 = new VoltageCurrentCode("REACTIVEPOWER_L23_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V23I23, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q6);
		
		VoltageCurrentCode q7 = new VoltageCurrentCode("REACTIVEPOWER_L31_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V31I31, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q7);
		
		// The total follows the same pattern as the per-cycle total: the V123I123 source with the
		// topology-dependent phase, here with class A computation and aggregation.
		VoltageCurrentCode q8 = new VoltageCurrentCode("REACTIVEPOWER_TOTAL_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V123I123, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
		resultSet.Add(q8);
			
		// The result is a separate set, so the cycle-based and class A sets can be combined or
		// used apart without sharing instances.
		return resultSet;
	}
		
	/// <summary>
	/// Builds the three-second aggregation set. It keeps BinaryClassABased computation but uses
	/// CodesAggregationType.ThreeSeconds instead of BaseClassA. Each name inserts 3SECAGGREGATION
	/// after REACTIVEPOWER and keeps the _CLASSA suffix, for example
	/// REACTIVEPOWER_3SECAGGREGATION_L1_CLASSA.
	/// </summary>
	private static HashSet<ParameterCode> GetReactivePowerHarmonicsCodes3SecAggregationBase(CodesAttribute Att)
        {
		HashSet<ParameterCode> resultSet = new HashSet<ParameterCode>();
			
		// The averaging type stays Arithmetic here, as in the two base methods, so the three
		// methods differ in aggregation type only and not in averaging.
		VoltageCurrentCode q1 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L1_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V1I1, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q1);
		
		VoltageCurrentCode q2 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L2_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V2I2, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q2);
		
		VoltageCurrentCode q3 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L3_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V3I3, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q3);
		
		VoltageCurrentCode q4 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_LN_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.VNIN, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q4);
		
		VoltageCurrentCode q5 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L12_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V12I12, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q5);
		
		VoltageCurrentCode q6 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L23_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V23I23, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q6);
		
		VoltageCurrentCode q7 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L31_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V31I31, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q7);
		
		// The total again takes the combined source and the topology-dependent phase, now with
		// three-second aggregation.
		VoltageCurrentCode q8 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.ReactivePower, BinaryBasedBasicCodesType.V123I123, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
		resultSet.Add(q8);
			
		// Like the other two methods, this returns a new set with eight newly built codes, all
		// tied to the supplied Att.
		return resultSet;
	}
	#endregion
	  
    }
}

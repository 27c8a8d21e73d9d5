using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.DAL.CPT.Api;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
	  
	  #region Reactive Power
	  /// <summary>
	  /// Builds the per-cycle set of eight reactive power codes: three phases, neutral, three
	  /// line-to-line pairs and the total. The three builders in this region differ only in name
	  /// text, computation type and aggregation type. A change to one code's unit, group or phase
	  /// usually has to be repeated in the other two, or the styles stop matching.
	  /// </summary>
	  private static HashSet<ParameterCode> GetReactivePowerHarmonicsCodesCycleBase(CodesAttribute Att)
        {
		// A fresh set is built on every call, so callers can change the returned set without
		// affecting later calls. HashSet.Add leaves the set unchanged when an equal element is
		// already present. Any two codes that compare equal here would leave fewer than eight
		// entries.
		HashSet<ParameterCode> resultSet = new HashSet<ParameterCode>();
			
		// Every code in this region passes the same Att through unchanged. A null or shared
		// attribute therefore lands on all eight entries alike.
		VoltageCurrentCode q1 = new VoltageCurrentCode("REACTIVEPOWER_L1", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L1, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_1, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q1);
			
		VoltageCurrentCode q2 = new VoltageCurrentCode("REACTIVEPOWER_L2", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L2, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_2, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q2);
			
		VoltageCurrentCode q3 = new VoltageCurrentCode("REACTIVEPOWER_L3", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L3, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_3, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q3);
			
		// The neutral entry uses Phase_N. It sits between the single phases and the pairs, but a
		// set has no order, so only its membership matters.
		VoltageCurrentCode q4 = new VoltageCurrentCode("REACTIVEPOWER_LN", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_LN, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_N, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q4);
			
		// The line-to-line pairs run 12, 23, 31. The third pair is named L31 and not L13, and the
		// name, binary code and phase must keep that same spelling.
		VoltageCurrentCode q5 = new VoltageCurrentCode("REACTIVEPOWER_L12", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L12, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_12, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q5);
			
		VoltageCurrentCode q6 = new VoltageCurrentCode("REACTIVEPOWER_L23", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L23, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_23, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q6);
			
		VoltageCurrentCode q7 = new VoltageCurrentCode("REACTIVEPOWER_L31", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L31, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_31, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q7);
			
		// The total is the only entry whose phase is Phase_X. Its name and binary code say TOTAL
		// and Total, so the three fields do not share one spelling.
		VoltageCurrentCode q8 = new VoltageCurrentCode("REACTIVEPOWER_TOTAL", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_Total, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_X, CodesComputationType.Complex, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.Avg, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q8);
			
		// The result always holds at most eight codes, and exactly eight when no two of them
		// compare equal.
		return resultSet;
	}
		
	/// <summary>
	/// Builds the standard-class instantaneous set. It uses the same eight binary codes and phases
	/// as the per-cycle set, but with the ClassA computation and the very-small-window
	/// instantaneous aggregation. Names carry a _CLASSA suffix so they differ from the per-cycle
	/// names.
	/// </summary>
	private static HashSet<ParameterCode> GetReactivePowerHarmonicsCodesClassABase(CodesAttribute Att)
        {
		HashSet<ParameterCode> resultSet = new HashSet<ParameterCode>();
			
		// Same binary code as REACTIVEPOWER_L1 in the per-cycle set. Here the ClassA computation
		// and the instantaneous aggregation set it apart.
		VoltageCurrentCode q1 = new VoltageCurrentCode("REACTIVEPOWER_L1_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L1, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_1, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q1);
		
		VoltageCurrentCode q2 = new VoltageCurrentCode("REACTIVEPOWER_L2_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L2, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_2, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q2);
		
		VoltageCurrentCode q3 = new VoltageCurrentCode("REACTIVEPOWER_L3_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L3, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_3, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q3);
		
		VoltageCurrentCode q4 = new VoltageCurrentCode("REACTIVEPOWER_LN_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_LN, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_N, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q4);
		
		VoltageCurrentCode q5 = new VoltageCurrentCode("REACTIVEPOWER_L12_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L12, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_12, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q5);
		
		VoltageCurrentCode q6 = new VoltageCurrentCode("REACTIVEPOWER_L23_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L23, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_23, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q6);
		
		VoltageCurrentCode q7 = new VoltageCurrentCode("REACTIVEPOWER_L31_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L31, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_31, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q7);
		
		VoltageCurrentCode q8 = new VoltageCurrentCode("REACTIVEPOWER_TOTAL_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_Total, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_X, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.InstantaneousValueVerySmallWindow, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q8);
			
		return resultSet;
	}
		
	/// <summary>
	/// Builds the three-second aggregated set. It reuses the ClassA computation but switches to
	/// AggregatedValue. Names put 3SECAGGREGATION after the REACTIVEPOWER prefix and keep the
	/// _CLASSA suffix, so they differ from both other sets.
	/// </summary>
	private static HashSet<ParameterCode> GetReactivePowerHarmonicsCodes3SecAggregationBase(CodesAttribute Att)
        {
		HashSet<ParameterCode> resultSet = new HashSet<ParameterCode>();
			
		// Same binary code and ClassA computation as REACTIVEPOWER_L1_CLASSA. Only the aggregation
		// type and the name tell the two apart.
		VoltageCurrentCode q1 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L1_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L1, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_1, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q1);
		
		VoltageCurrentCode q2 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L2_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L2, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_2, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q2);
		
		VoltageCurrentCode q3 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L3_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L3, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_3, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q3);
		
		VoltageCurrentCode q4 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_LN_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_LN, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_N, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q4);
		
		VoltageCurrentCode q5 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L12_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L12, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_12, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q5);
		
		VoltageCurrentCode q6 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L23_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L23, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_23, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q6);
		
		VoltageCurrentCode q7 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_L31_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_L31, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_31, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q7);
		
		VoltageCurrentCode q8 = new VoltageCurrentCode("REACTIVEPOWER_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.Harmonics, BinaryBasedBasicCodesType.ReactivePower_Total, Att, CodesQuantityUnit.Percent, CodesPhase.Phase_X, CodesComputationType.ClassA, CodesVoltageCurrentType.Phase, CodeHarmonicsInCalculation.Harmonics_No, CodesAggregationType.AggregatedValue, AvgCalculationType.SimpleAvg_0);
		resultSet.Add(q8);
			
		return resultSet;
	}
	#endregion
	  
    }
}

/*
 * Lists energy parameters as an int enum numbered implicitly from 0 to 19. Only the first eight,
 * through PowerFactor, carry a resource key and fallback text.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.EnergyModule
{
	/// <summary>
	/// Values 0 to 4 are the energy measurements; Cost, PeakDemand and PowerFactor follow
	/// implicitly as 5 to 7.
	/// </summary>
	public enum EnergyParameterType
	{
		[LocalizedDescriptionAttribute("Common_Measurements_Group_ENERGYINACT", "Active Energy Consumption (In)")]
		ENERGYINACT = 0x0,

		[LocalizedDescriptionAttribute("Common_Measurements_Group_ENERGYOUTACT", "Active Energy Production (Out)")]
		ENERGYOUTACT,

		[LocalizedDescriptionAttribute("Common_Measurements_Group_ENERGYAPP", "Apparent Energy")]
		ENERGYAPP,

		[LocalizedDescriptionAttribute("Common_Measurements_Group_ENERGYINREA", "Reactive Energy Consumption (In)")]
		ENERGYINREA,

		[LocalizedDescriptionAttribute("Common_Measurements_Group_ENERGYOUTREA", "Reactive Energy Production (Out)")]
		ENERGYOUTREA,

		/// <summary>
		/// Cost, PeakDemand and PowerFactor use Energy_ParameterType_ keys, while the five energy
		/// members use Common_Measurements_Group_ keys.
		/// </summary>
		[LocalizedDescriptionAttribute("Energy_ParameterType_Cost", "Cost")]
		Cost,

      [LocalizedDescriptionAttribute("Energy_ParameterType_PeakDemand", "Peak Demand")]
      PeakDemand,

      [LocalizedDescriptionAttribute("Energy_ParameterType_PowerFactor", "Power Factor")]
      PowerFactor,
      // Names the server and other parts use.
      Charges,
      /// <summary>
      /// Untagged members continue implicitly from Charges at 8 to Energy at 19, so inserting any
      /// member above shifts them all.
      /// </summary>
      Active,
      Reactive,
      Apparent,
      DemandActive,
      DemandApparent,
      /// <summary>
      /// Charge (14) and Charges (8) are distinct values.
      /// </summary>
      Charge,
      ActivePower,
      EnergyByTOU,
      Total,
      Natural,
      Energy
   }
}

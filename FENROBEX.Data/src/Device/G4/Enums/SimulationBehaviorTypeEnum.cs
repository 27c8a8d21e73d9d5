/*
 * Simulation behaviour codes, mostly clamp kinds, packed into one contiguous hexadecimal block
 * from 0x1543 to 0x1581, 63 values with no gaps. NoSimulation at -1 and NONE at 5506, which equals
 * 0x1582 just past the block, sit outside it. Only a few members carry a localized description.
 * default is 0, which matches no member.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Device.G4.Enums
{
	public enum SimulationBehaviorTypeEnum
	{
		/// <summary>
		/// Name suffixes are not a sequence to rely on: Clamp2 recurs as Clamp2_1 at 0x155a and
		/// Clamp2_3 at 0x156f, and Notdefined skips 19. Only the hexadecimal values are ordered.
		/// </summary>
		MiniClamp60A = 0x1543,
		Mini1_6A_1A_1V = 0x1544,
		Clamp2 = 0x1545,
		GainNotPermitted = 0x1546,
		GainNotPermitted_2 = 0x1547,
		Clamp5 = 0x1548,
		Clamp6 = 0x1549,
		GainNotPermitted_3 = 0x154a,
		Notdefined = 0x154b,

		[LocalizedDescriptionAttribute("Common_SimulationBehavior_CustomclampI1", "Custom clamp")]
		CustomclampI1 = 0x154c,

		CustomclampI2 = 0x154d,
		CustomclampI3 = 0x154e,
		CustomclampIN = 0x154f,
		CustomclampI5 = 0x1550,
		Notdefined_1 = 0x1551,
		Notdefined_2 = 0x1552,
		Notdefined_3 = 0x1553,
		Notdefined_4 = 0x1554,
		Notdefined_5 = 0x1555,
		Notdefined_6 = 0x1556,
		Notdefined_7 = 0x1557,
		MiniClamp6A = 0x1558,
		GainNotPermitted_8 = 0x1559,
		Clamp2_1 = 0x155a,

		[LocalizedDescriptionAttribute("Common_SimulationBehavior_Flexclamp_3000A_1", "Flex clamp-3000A")]
		Flexclamp_3000A_1 = 0x155b,

		[LocalizedDescriptionAttribute("Common_SimulationBehavior_Flexclamp_3000A", "Flex clamp-3000A")]
		Flexclamp_3000A = 0x155c,
		Clamp5_2 = 0x155d,
		Clamp6_2 = 0x155e,

		[LocalizedDescriptionAttribute("Common_SimulationBehavior_Mini100A_1A_1mV", "Mini 100A:1A/1mV")]
		Mini100A_1A_1mV = 0x155f,
		Notdefined_8 = 0x1560,
		CustomclampI1_1 = 0x1561,
		CustomclampI2_2 = 0x1562,
		CustomclampI3_3 = 0x1563,
		CustomclampIN_4 = 0x1564,
		CustomclampI5_5 = 0x1565,
		Notdefined_9 = 0x1566,
		Notdefined_10 = 0x1567,
		Notdefined_11 = 0x1568,
		Notdefined_12 = 0x1569,
		Notdefined_13 = 0x156a,
		Notdefined_14 = 0x156b,
		Notdefined_15 = 0x156c,
		GainNotPermitted_16 = 0x156d,
		GainNotPermitted_17 = 0x156e,
		Clamp2_3 = 0x156f,

		[LocalizedDescriptionAttribute("Common_SimulationBehavior_Flexclamp_300A", "Flex clamp-300A")]
		Flexclamp_300A = 0x1570,

		[LocalizedDescriptionAttribute("Common_SimulationBehavior_Flexclamp_300A_2", "Flex clamp-300A")]
		Flexclamp_300A_2 = 0x1571,

		Clamp5_4 = 0x1572,
		Clamp6_5 = 0x1573,
		GainNotPermitted_4 = 0x1574,
		Notdefined_18 = 0x1575,
		CustomclampI1_6 = 0x1576,
		CustomclampI2_7 = 0x1577,
		CustomclampI3_8 = 0x1578,
		CustomclampIN_9 = 0x1579,
		CustomclampI5_10 = 0x157a,
		Notdefined_20 = 0x157b,
		Notdefined_21 = 0x157c,
		Notdefined_22 = 0x157d,
		Notdefined_23 = 0x157e,
		Notdefined_24 = 0x157f,
		Notdefined_25 = 0x1580,
		Notdefined_26 = 0x1581,

		[LocalizedDescriptionAttribute("Common_SimulationBehavior_NoSimulation", "No Simulation")]
		NoSimulation = -1,
		// Names the server and other parts use.
		NONE = 5506
	}
}

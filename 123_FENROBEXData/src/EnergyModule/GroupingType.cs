using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.EnergyModule
{
	/// <summary>
	/// FeederWithPrameter has no description, so lookups get no display text for it.
	/// </summary>
	public enum GroupingType
	{
		[LocalizedDescriptionAttribute("Investigation_Wizard_SelectTimeAndResolutionCaption", "Time")]
		Time = 0x0,

		[LocalizedDescriptionAttribute("System_TOU_Tariff", "Tariff")]
		Tariff = 0x1,

		[LocalizedDescriptionAttribute("System_TOU_ShiftsTab_Title", "Shifts")]
		Shifts = 0x2,

		[LocalizedDescriptionAttribute("Inf_AdvancedSettings_Feeders", "Feeders")]
		Feeder = 0x3,

		[LocalizedDescriptionAttribute("System_TOU_ChargesTab_Title", "Charges")]
		Charge = 0x4,

		FeederWithPrameter = 0x5,

		Billing = 0x6
	}
}

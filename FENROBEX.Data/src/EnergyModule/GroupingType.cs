/*
 * Grouping and pivot choices with contiguous values 0 to 22, the first seven written in
 * hexadecimal. Time through Charge carry a localization key and default text; FeederWithPrameter,
 * Billing and every member from ByFeeders onward have no label.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.EnergyModule
{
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

		Billing = 0x6,
		// Names the server and other parts use.
		ByFeeders = 7,
		ByTime = 8,
		ByTariffs = 9,
		ByShifts = 10,
		Site = 11,
		Feeders = 12,
		Loads = 13,
		ElectricityTariffs = 14,
		BillingRelatedTariff = 15,
		Parameters = 16,
		Day = 17,
		ChargeParameters = 18,
		TimeStamp = 19,
		Total = 20,
		Component = 21,
		/// <summary>
		/// None is the last value, 22, not 0, so default(GroupingType) is Time.
		/// </summary>
		None = 22
	}
}

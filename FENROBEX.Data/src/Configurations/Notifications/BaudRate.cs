/*
 * Serial line speeds whose numeric value equals the rate itself, so casting a member to int gives
 * the speed directly; for example, BaudRate_9600 gives 9600. Each member carries a localization
 * key and default text showing the same number. default(BaudRate) is 0, which matches no member.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Configurations.Notifications
{
	/// <summary>
	/// The underlying type stays int because values reach 921600, far beyond the byte or short
	/// range.
	/// </summary>
	public enum BaudRate
	{
		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_110", "110")]
		BaudRate_110 = 110,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_300", "300")]
		BaudRate_300 = 300,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_1200", "1200")]
		BaudRate_1200 = 1200,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_2400", "2400")]
		BaudRate_2400 = 2400,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_4800", "4800")]
		BaudRate_4800 = 4800,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_9600", "9600")]
		BaudRate_9600 = 9600,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_14400", "14400")]
		BaudRate_14400 = 14400,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_19200", "19200")]
		BaudRate_19200 = 19200,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_38400", "38400")]
		BaudRate_38400 = 38400,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_57600", "57600")]
		BaudRate_57600 = 57600,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_115200", "115200")]
		BaudRate_115200 = 115200,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_230400", "230400")]
		BaudRate_230400 = 230400,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_460800", "460800")]
		BaudRate_460800 = 460800,

		[LocalizedDescriptionAttribute("Common_BaudRate_BaudRate_921600", "921600")]
		BaudRate_921600 = 921600
    }
}

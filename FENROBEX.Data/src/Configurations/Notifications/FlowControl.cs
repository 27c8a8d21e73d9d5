/*
 * Byte-backed flow control choices, NONE 0, HARDWARE 1 and XON_XOFF 2, each with a localization
 * key and default label.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Configurations.Notifications
{
	public enum FlowControl : byte
	{
		[LocalizedDescriptionAttribute("Common_FlowControl_NONE", "No flow control")]
		NONE = 0,

		[LocalizedDescriptionAttribute("Common_FlowControl_HARDWARE", "Hardware")]
		HARDWARE = 1,

		[LocalizedDescriptionAttribute("Common_FlowControl_XON_XOFF", "Xon Xoff")]
		XON_XOFF = 2
	}
}

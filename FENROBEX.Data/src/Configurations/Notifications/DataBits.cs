/*
 * Data bit counts whose values equal the count, from Four as 4 to Eight as 8, so a cast to int
 * yields the number; each member has a localized label.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Configurations.Notifications
{
	public enum DataBits
	{
       [LocalizedDescriptionAttribute("Common_DataBits_Four", "4")]
       Four = 4,

       [LocalizedDescriptionAttribute("Common_DataBits_Five", "5")]
      Five = 5,

		[LocalizedDescriptionAttribute("Common_DataBits_Six", "6")]
      Six = 6,

		[LocalizedDescriptionAttribute("Common_DataBits_Seven", "7")]
		Seven = 7,

       [LocalizedDescriptionAttribute("Common_DataBits_Eight", "8")]
		Eight = 8
	}
}

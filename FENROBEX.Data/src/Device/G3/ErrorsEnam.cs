/*
 * Error codes with localized labels, starting at 3. UNABLE_TO_CONNECT is 3 and the next five
 * follow implicitly, reaching PhaseError at 8; values 0 to 2 match no member.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Device.G3
{
	public enum ErrorsEnam
	{
       [LocalizedDescriptionAttribute("Common_G3_ERROR_UNABLE_TO_CONNECT", "Unable to connect")]
		UNABLE_TO_CONNECT = 3,

       [LocalizedDescriptionAttribute("Common_G3_ERROR_UNABLE_TO_DISCONNECT", "Unable to disconnect")]
		UNABLE_TO_DISCONNECT,

       [LocalizedDescriptionAttribute("Common_G3_ERROR_MISFIRING_ERROR", "Misfiring Error")]
		MISFIRING_ERROR,

       [LocalizedDescriptionAttribute("Common_G3_ERROR_SYNCHRONIZATION_ERROR", "Synchronization Error")]
		SYNCHRONIZATION_ERROR,

       [LocalizedDescriptionAttribute("Common_G3_ERROR_OVER_TEMPRATURE_INGROUPS_1_TO_6", "Over Temprature In Groups 1-6")]
       OVER_TEMPRATURE_INGROUPS_1_TO_6,

       [LocalizedDescriptionAttribute("Common_G3_ERROR_PHASE_ERROR", "Phase Error")]
      PhaseError,

       /// <summary>
       /// Explicit values resume here and leave 9 and 11 to 14 unassigned: RESONANCE_ERROR is 10
       /// and OVER_TEMPRATURE_INGROUPS_7_TO_12 is 15.
       /// </summary>
       [LocalizedDescriptionAttribute("Common_G3_ERROR_RESONANCE_ERROR", "Resonance Error")]
		RESONANCE_ERROR = 10,

       [LocalizedDescriptionAttribute("Common_G3_ERROR_OVER_TEMPRATURE_INGROUPS_7_TO_12", "Over Temprature In Groups 7-12")]
		OVER_TEMPRATURE_INGROUPS_7_TO_12 = 15
	};
}

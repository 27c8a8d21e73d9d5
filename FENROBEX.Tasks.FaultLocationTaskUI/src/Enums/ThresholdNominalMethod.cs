/*
 * Declares the two ways a current-nominal threshold can be chosen. Each member carries a
 * translation key and a fallback text for display.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Tasks.FaultLocationTaskUI.Enums {
	public enum ThresholdNominalMethod {
		
		[LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_ThresholdNominalMethod_BasedOnSystemNominal", "Based on system")]
		BasedOnSystemNominal,

		[LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_ThresholdNominalMethod_Custom", "Based on system")]
		Custom
	}
}

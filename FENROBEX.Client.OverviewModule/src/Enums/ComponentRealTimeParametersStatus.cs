/*
 * States of a component's real-time parameter display, each carrying a localization key and an
 * English fallback through LocalizedDescription for showing in the UI.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum ComponentRealTimeParametersStatus
	{
		[LocalizedDescription("Overview_ComponentRealTimeParametersStatus_WaitingForServerResponse", "Waiting for server response")]
		WaitingForServerResponse,

		[LocalizedDescription("Overview_ComponentRealTimeParametersStatus_HasParameters", "Has parameters")]
		HasParameters,

		[LocalizedDescription("Overview_ComponentRealTimeParametersStatus_NoParametersSelected", "No parameters selected")]
		NoParametersSelected
	}
}

/*
 * Geographic map provider states, valid or failing by license, support or load, each with a
 * localization key and an English fallback for display.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum GeoMapStatus
    {
		[LocalizedDescription("Inf_GeoMapStatus_Valid", "Valid")]
		Valid,

		[LocalizedDescription("Inf_GeoMapStatus_NoMapLicense", "Provider has no valid license")]
		NoMapLicense,

		[LocalizedDescription("Inf_GeoMapStatus_NotSupported", "Provider doesn't exist")]
		NotSupported,

		[LocalizedDescription("Inf_GeoMapStatus_Error", "Failed to load provider , please see the event viewver for reasons")]
		Error
    }
}

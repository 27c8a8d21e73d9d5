/*
 * Outcomes of loading a map provider, each paired with a resource key and English text. Valid is
 * 0, so an unset value reads as Valid.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums.Overview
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

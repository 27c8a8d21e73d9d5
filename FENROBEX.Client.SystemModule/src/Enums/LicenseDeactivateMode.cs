/*
 * Offers the two license deactivation modes, each labeled by a LocalizedDescription resource key
 * with default text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.SystemModule.Enums
{
    public enum LicenseDeactivateMode 
    {
        [LocalizedDescription("Core_License_DeactivationType_Online", "On-line ")]
        Online,
	
        [LocalizedDescription("System_License_DeactivationType_Offline", "Offline (no internet connection)")]
        Offline
    }
}

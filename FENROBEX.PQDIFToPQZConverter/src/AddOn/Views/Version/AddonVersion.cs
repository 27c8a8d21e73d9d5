/*
 * Reports the add-in version from one constant, which the PQDIF converter's AddIn attribute also
 * uses.
 */
using FENROBEX.AddOn.Views.Version;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const string ADDON_VERSION = "1.0.0.24";
        public string Version => ADDON_VERSION;
    }
}

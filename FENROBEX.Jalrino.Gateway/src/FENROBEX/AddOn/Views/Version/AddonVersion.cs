/*
 * Reports the add-on version as a fixed constant through the IAddOnVersion property.
 */
using FENROBEX.AddOn.Views;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const string ADDON_VERSION = "1.0.0.4";
        public string Version => ADDON_VERSION;
    }
}

/*
 * Reports a fixed version string through the IAddOnVersion interface's Version property.
 */
using FENROBEX.Data.Common;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const string ADDON_VERSION = "1.0.1.2";

        public string Version => ADDON_VERSION;
    }
}

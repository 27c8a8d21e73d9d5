/*
 * Reports the add-on version string, the same constant the factory's AddIn attribute uses.
 */
using FENROBEX.AddOn.Views.Version;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const string VERSION = "1.0.0.53";
        public string Version { get { return VERSION; } }
    }
}

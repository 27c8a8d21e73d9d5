/*
 * Reports this add-on's version to the host as a fixed string through IAddOnVersion.
 */
using FENROBEX.AddOn.Views.Version;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version
        {
            get { return "1.0.0.37"; }
        }
    }
}

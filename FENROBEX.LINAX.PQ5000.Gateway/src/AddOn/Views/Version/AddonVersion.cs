/*
 * Reports a fixed add-on version string through the IAddOnVersion contract.
 */
namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const System.String ADDON_VERSION = "1.0.0.8";

        public System.String Version
        {
            get { return ADDON_VERSION; }
        }
    }
}

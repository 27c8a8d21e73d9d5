/*
 * Returns a fixed version string for the add-on through the version interface.
 */
using FENROBEX.AddOn.Views.Version;

namespace FENROBEX.AddOn.Views.Version
{
	public class AddonVersion : IAddOnVersion
	{
		internal const string ADDON_VERSION = "1.0.1.0";

		public string Version => ADDON_VERSION;
	}
}

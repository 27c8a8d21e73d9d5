/*
 * Exposes a fixed version string for the add-on through the IAddOnVersion contract.
 */
using System;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const string ADDON_VERSION = "1.0.0.2";

        public string Version => ADDON_VERSION;
    }
}

/*
 * Reports the add-on version string from a fixed internal constant.
 */
using System;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const string ADDON_VERSION = "1.0.0.7"; 

        public string Version => ADDON_VERSION;
    }
}

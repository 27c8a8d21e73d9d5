/*
 * Reports the add-on version by returning a fixed internal constant through the IAddOnVersion
 * Version property.
 */
using System;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        internal const string ADDON_VERSION = "1.0.0.3";
        public string Version
        {
            get
            {
                return ADDON_VERSION;
            }
        }
    }
}

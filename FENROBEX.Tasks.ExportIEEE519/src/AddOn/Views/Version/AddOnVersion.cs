/*
 * Reports a fixed add-on version string through the IAddOnVersion contract.
 */
using System;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version => "1.0.0.21";
    }
}

/*
 * Exposes the fixed add-on version string, ADDON_VERSION, through a read-only instance property.
 */
using System;

namespace FENROBEX.Server.EmbededGateway
{
    public class AddonVersion
    {
        internal const String ADDON_VERSION = "1.0.0.3";

        public String Version
        {
            get
            {
                return ADDON_VERSION;
            }
        }
    }
}

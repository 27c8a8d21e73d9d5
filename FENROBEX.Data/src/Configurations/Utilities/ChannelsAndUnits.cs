/*
 * Holds two settable strings, channels and units, and has an empty constructor.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Tag;

namespace FENROBEX.Data.Configurations.Utilities
{
    internal class ChannelsAndUnits
    {
        public string Channels { get; set; }
        public string Units { get; set; }

        public ChannelsAndUnits()
        {
        }
    }
}

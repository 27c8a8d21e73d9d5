using System.Collections.Generic;
using FENROBEX.Data.Configurations.BaseObjects;
using FENROBEX.Data.Configurations.Interface;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.HardwareConfigurationDescription;
using TagPropertyMaps = System.Collections.Generic.Dictionary<FENROBEX.HardwareConfigurationDescription.TagPropertyTypes, FENROBEX.Data.Configurations.Tag.TagProperty>;
using TagPropertyMapsProvider = System.Collections.Generic.List<System.Collections.Generic.Dictionary<FENROBEX.HardwareConfigurationDescription.TagPropertyTypes, FENROBEX.Data.Configurations.Tag.TagProperty>>;
using FENROBEX.Data.Configurations.WSBaseObjects;

namespace FENROBEX.Data.Configurations.Utilities
{
    /// <summary>
    /// Plain holder that pairs a channel text with a unit text; both stay null until set, since the
    /// empty constructor assigns nothing.
    /// </summary>
    internal class ChannelsAndUnits
    {
        public string Channels { get; set; }
        public string Units { get; set; }

        public ChannelsAndUnits()
        {
        }
    }
}

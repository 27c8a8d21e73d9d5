using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.PDC.Models
{
    /// <summary>
    /// One channel of a PMU device as the gateway names it (e.g. "VA.Magnitude", "Frequency"), with its
    /// channel type and the averaging its values take; it reads as its name.
    /// </summary>
    public class ChannelDefinition
    {
        public string Name { get; set; }

        public SupportChannelTypeEnum ChannelType { get; set; }

        public AvgCalculationType AvgCalculation { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

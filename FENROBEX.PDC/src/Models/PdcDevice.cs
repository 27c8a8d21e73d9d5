/*
 * Holds the station identity, frame rate, nominal frequency and channel definitions of one device,
 * built from a GSF configuration cell. CreateFromConfigCell is the factory: it filters out cells
 * it cannot use and hands the rest to the MapConfigurationCell extension.
 */
using System.Collections.Generic;
using GSF.PhasorProtocols;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PDC.Extensions;

namespace FENROBEX.PDC.Models
{
    public class PdcDevice
    {
        public ushort IdCode { get; set; }
        public string StationName { get; set; }
        public string IdLabel { get; set; }
        public ushort FrameRate { get; set; }
        public BaseFrequencyEnum NominalFrequency { get; set; }
        public ChannelDefinition Frequency { get; set; }        
        public ChannelDefinition ROCOF { get; set; }        
        public IEnumerable<ChannelDefinition> PhasorDefinitions { get; set; }
        public IEnumerable<ChannelDefinition> AnalogDefinitions { get; set; }
        public IEnumerable<ChannelDefinition> DigitalDefinitions { get; set; }

        public static PdcDevice CreateFromConfigCell(IConfigurationCell configCell)
        {
            // A null cell or an ID code below 1 yields null instead of a device; the frame
            // parser's OnReceivedDevice treats null as a cell to skip.
            if ((configCell == null) || (configCell.IDCode < 1))
                return null;

            var newDevice = new PdcDevice();
            newDevice.MapConfigurationCell(configCell);

            return newDevice;
        }
    }
}

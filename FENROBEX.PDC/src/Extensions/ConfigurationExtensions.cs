/*
 * Fills a PdcDevice from a GSF configuration cell: identity, nominal frequency, fixed Frequency
 * and ROCOF channels, and one channel list each for phasors, analogs and digitals. MapDataCell
 * gives the same result by passing on the data cell's own configuration cell. A null device or
 * cell leaves everything unchanged.
 */
using GSF;
using GSF.PhasorProtocols;
using GSF.TimeSeries;
using GSF.Units.EE;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PDC.Enums;
using FENROBEX.PDC.Models;
using FENROBEX.PDC.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.PDC.Extensions
{
    public static class ConfigurationExtensions
    {
        public static void MapConfigurationCell(this PdcDevice device, IConfigurationCell configCell)
        {
            if (device is null || configCell is null)
                return;

            device.IdCode = configCell.IDCode;
            device.IdLabel = configCell.IDLabel.ToNonNullNorEmptyString(" ");
            device.StationName = configCell.StationName;
            // Only a 60 Hz line frequency gives the 60 Hz base; any other value gives the 50 Hz
            // base.
            device.NominalFrequency = configCell.NominalFrequency.ToFenrobexBaseFrequency();
            
            // Frequency and ROCOF definitions are rebuilt on every call, replacing any earlier
            // ones.
            device.Frequency = new ChannelDefinition() { Name = "Frequency", ChannelType = SupportChannelTypeEnum.Frequency };
            device.ROCOF = new ChannelDefinition() { Name = "ROCOF", ChannelType = SupportChannelTypeEnum.None };

            var chDefs = new List<ChannelDefinition>();

            // Each phasor yields four channels in the order Magnitude, Angle, Real, Imaginary, all
            // named from the cleaned label, so two phasors give eight entries. The channel type is
            // Voltage or Current from the phasor type, else None.
            foreach(var phasor in configCell.PhasorDefinitions)
            {
                chDefs.Add(new ChannelDefinition() { Name = $"{phasor.Label.CleanName()}{'.'}Magnitude", ChannelType = phasor.PhasorType.ToFenrobexChannelType(), AvgCalculation = AvgCalculationType.Magnitude });
                chDefs.Add(new ChannelDefinition() { Name = $"{phasor.Label.CleanName()}{'.'}Angle", ChannelType = phasor.PhasorType.ToFenrobexChannelType(), AvgCalculation = AvgCalculationType.Angle });
                chDefs.Add(new ChannelDefinition() { Name = $"{phasor.Label.CleanName()}{'.'}Real", ChannelType = phasor.PhasorType.ToFenrobexChannelType(), AvgCalculation = AvgCalculationType.Real });
                chDefs.Add(new ChannelDefinition() { Name = $"{phasor.Label.CleanName()}{'.'}Imaginary", ChannelType = phasor.PhasorType.ToFenrobexChannelType(), AvgCalculation = AvgCalculationType.Real });
            }

            // The phasor list is replaced as a whole, not appended to.
            device.PhasorDefinitions = chDefs;

            // Analog and digital channels take only the cleaned label and always get the channel
            // type None.
            device.AnalogDefinitions = configCell.AnalogDefinitions
                                            .Select(a => new ChannelDefinition() { Name = a.Label.CleanName(), ChannelType = SupportChannelTypeEnum.None })
                                            .ToList();

            device.DigitalDefinitions = configCell.DigitalDefinitions
                                            .Select(d => new ChannelDefinition() { Name = d.Label.CleanName(), ChannelType = SupportChannelTypeEnum.None })
                                            .ToList();
        }

        public static void MapDataCell(this PdcDevice device, IDataCell dataCell)
        {
            if (device is null || dataCell is null)
                return;

            // If the data cell's configuration cell is null, the call returns without changing the
            // device.
            device.MapConfigurationCell(dataCell.ConfigurationCell);
        }
    }
}

/*
 * Maps GSF enum values onto FENROBEX enum values and back. Most mappings fall back to a default
 * value, but the two transport mappings throw on values they do not list.
 */
using GSF.Communication;
using GSF.PhasorProtocols;
using GSF.Units.EE;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using System;

namespace FENROBEX.PDC.Extensions
{
    public static class GsfFenrobexValueExtensions
    {
        /// <summary>
        /// Only Hz60 is matched; every other line frequency maps to the 50 Hz base.
        /// </summary>
        public static BaseFrequencyEnum ToFenrobexBaseFrequency(this LineFrequency lineFrequency) => lineFrequency switch {  
            LineFrequency.Hz60 => BaseFrequencyEnum.Base60Freq,
            _ => BaseFrequencyEnum.Base50Freq
        };

        /// <summary>
        /// FixedInteger maps to BIN000; every other data format, floating point included, maps to
        /// BIN00F.
        /// </summary>
        public static FENROBEXType ToFenrobexType(this DataFormat format) => format switch
        {
            DataFormat.FixedInteger => FENROBEXType.BIN000,
            _ => FENROBEXType.BIN00F
        };

        /// <summary>
        /// Only voltage and current phasors keep a type; any other phasor type maps to None.
        /// </summary>
        public static SupportChannelTypeEnum ToFenrobexChannelType(this PhasorType type) => type switch
        {
            PhasorType.Voltage => SupportChannelTypeEnum.Voltage,
            PhasorType.Current => SupportChannelTypeEnum.Current,
            _ => SupportChannelTypeEnum.None,
        };

        /// <summary>
        /// Only TCP, serial, file and UDP are mapped; any other transport throws
        /// NotSupportedException, so callers such as a property getter fail rather than get a
        /// default.
        /// </summary>
        public static CommunicationProtocol ToFenrobexCommunicationProtocol(this TransportProtocol protocol) => protocol switch
        {
            TransportProtocol.Tcp => CommunicationProtocol.Tcp,
            TransportProtocol.Serial => CommunicationProtocol.Serial,
            TransportProtocol.File => CommunicationProtocol.File,
            TransportProtocol.Udp => CommunicationProtocol.Udp,
            _ => throw new NotSupportedException($"TransportProtocol value {protocol} is not supported"),
        };

        /// <summary>
        /// The inverse of ToFenrobexCommunicationProtocol, with the same four supported values.
        /// </summary>
        public static TransportProtocol ToGsfTransportProtocol(this CommunicationProtocol protocol) => protocol switch
        {
            CommunicationProtocol.Tcp => TransportProtocol.Tcp,
            CommunicationProtocol.Serial => TransportProtocol.Serial,
            CommunicationProtocol.File => TransportProtocol.File,
            CommunicationProtocol.Udp => TransportProtocol.Udp,
            _ => throw new NotSupportedException($"TransportProtocol value {protocol} is not supported"),
        };
    }
}

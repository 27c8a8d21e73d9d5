// Stand-in for GSF.PhasorProtocols (Grid Solutions Framework; no registry serves it): the frames of a phasor
// protocol and their cells as the PDC parts read them (IEEE C37.118 configuration, data, header and command frames).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GSF.TimeSeries;
using GSF.Units.EE;

// The frame classes stay internal (their names would clash with the PDC parts' own); the gateway tests build a
// device's frames with them.
[assembly: InternalsVisibleTo("FENROBEX.Gateways.Tests")]

namespace GSF.PhasorProtocols
{
    public enum FundamentalFrameType
    {
        Undetermined,
        ConfigurationFrame,
        DataFrame,
        HeaderFrame,
        CommandFrame,
    }

    [Flags]
    public enum CheckSumValidationFrameTypes
    {
        NoFrames = 0,
        DataFrame = 1,
        ConfigurationFrame = 2,
        HeaderFrame = 4,
        CommandFrame = 8,
        UndeterminedFrame = 16,
        AllFrames = DataFrame | ConfigurationFrame | HeaderFrame | CommandFrame | UndeterminedFrame,
    }

    /// <summary>The C37.118 command frame's CMD values.</summary>
    public enum DeviceCommand : ushort
    {
        DisableRealTimeData = 1,
        EnableRealTimeData = 2,
        SendHeaderFrame = 3,
        SendConfigurationFrame1 = 4,
        SendConfigurationFrame2 = 5,
        SendConfigurationFrame3 = 6,
    }

    public enum DataFormat
    {
        FixedInteger,
        FloatingPoint,
    }

    public interface IConnectionParameters
    {
    }

    public interface IChannelFrame
    {
        FundamentalFrameType FrameType { get; }

        ushort IDCode { get; }

        Ticks Timestamp { get; }
    }

    public interface IConfigurationFrame : IChannelFrame
    {
        IList<IConfigurationCell> Cells { get; }

        ushort FrameRate { get; }
    }

    public interface IDataFrame : IChannelFrame
    {
        IList<IDataCell> Cells { get; }

        IConfigurationFrame ConfigurationFrame { get; }
    }

    public interface IHeaderFrame : IChannelFrame
    {
        string HeaderData { get; }
    }

    public interface ICommandFrame : IChannelFrame
    {
        DeviceCommand Command { get; }
    }

    public interface IChannelDefinition
    {
        string Label { get; }
    }

    public interface IPhasorDefinition : IChannelDefinition
    {
        PhasorType PhasorType { get; }

        /// <summary>Scale of an integer phasor (volts or amperes per bit).</summary>
        double ConversionFactor { get; }
    }

    public interface IAnalogDefinition : IChannelDefinition
    {
    }

    public interface IDigitalDefinition : IChannelDefinition
    {
    }

    public interface IConfigurationCell
    {
        ushort IDCode { get; }

        string IDLabel { get; }

        string StationName { get; }

        LineFrequency NominalFrequency { get; }

        ushort FrameRate { get; }

        /// <summary>The C37.118 FORMAT word: bit 0 polar phasors, bit 1 floating point phasors, bit 2 floating point analogs, bit 3 floating point frequency.</summary>
        ushort Format { get; }

        IList<IPhasorDefinition> PhasorDefinitions { get; }

        IList<IAnalogDefinition> AnalogDefinitions { get; }

        IList<IDigitalDefinition> DigitalDefinitions { get; }
    }

    public interface IChannelValue
    {
        IMeasurement[] Measurements { get; }
    }

    public interface IPhasorValue : IChannelValue
    {
        IPhasorDefinition Definition { get; }

        double Real { get; }

        double Imaginary { get; }
    }

    public interface IAnalogValue : IChannelValue
    {
        IAnalogDefinition Definition { get; }
    }

    public interface IDigitalValue : IChannelValue
    {
        IDigitalDefinition Definition { get; }
    }

    /// <summary>Measurements[0] the frequency (Hz), [1] its rate of change (Hz/s).</summary>
    public interface IFrequencyValue : IChannelValue
    {
    }

    public class PhasorValueCollection : List<IPhasorValue>
    {
    }

    public class AnalogValueCollection : List<IAnalogValue>
    {
    }

    public class DigitalValueCollection : List<IDigitalValue>
    {
    }

    public interface IDataCell
    {
        ushort IDCode { get; }

        ushort StatusFlags { get; }

        IConfigurationCell ConfigurationCell { get; }

        IFrequencyValue FrequencyValue { get; }

        PhasorValueCollection PhasorValues { get; }

        AnalogValueCollection AnalogValues { get; }

        DigitalValueCollection DigitalValues { get; }
    }

    internal class ChannelDefinition : IPhasorDefinition, IAnalogDefinition, IDigitalDefinition
    {
        public string Label { get; set; }

        public PhasorType PhasorType { get; set; }

        public double ConversionFactor { get; set; }
    }

    internal class ConfigurationCell : IConfigurationCell
    {
        public ushort IDCode { get; set; }

        public string IDLabel { get; set; }

        public string StationName { get; set; }

        public LineFrequency NominalFrequency { get; set; }

        public ushort FrameRate { get; set; }

        public ushort Format { get; set; }

        public IList<IPhasorDefinition> PhasorDefinitions { get; } = new List<IPhasorDefinition>();

        public IList<IAnalogDefinition> AnalogDefinitions { get; } = new List<IAnalogDefinition>();

        public IList<IDigitalDefinition> DigitalDefinitions { get; } = new List<IDigitalDefinition>();
    }

    internal abstract class ChannelFrame : IChannelFrame
    {
        public abstract FundamentalFrameType FrameType { get; }

        public ushort IDCode { get; set; }

        public Ticks Timestamp { get; set; }
    }

    internal class ConfigurationFrame : ChannelFrame, IConfigurationFrame
    {
        public override FundamentalFrameType FrameType => FundamentalFrameType.ConfigurationFrame;

        public IList<IConfigurationCell> Cells { get; } = new List<IConfigurationCell>();

        public ushort FrameRate { get; set; }

        /// <summary>TIME_BASE: the FRACSEC counts per second.</summary>
        public uint TimeBase { get; set; } = 1000000;

        /// <summary>The frame as a device sends it (CFG-2).</summary>
        public byte[] BinaryImage() => IEEEC37_118.BuildConfigurationFrame(this);
    }

    internal class DataFrame : ChannelFrame, IDataFrame
    {
        public override FundamentalFrameType FrameType => FundamentalFrameType.DataFrame;

        public IList<IDataCell> Cells { get; } = new List<IDataCell>();

        public IConfigurationFrame ConfigurationFrame { get; set; }

        /// <summary>The frame as a device sends it.</summary>
        public byte[] BinaryImage() => IEEEC37_118.BuildDataFrame(this);
    }

    internal class HeaderFrame : ChannelFrame, IHeaderFrame
    {
        public override FundamentalFrameType FrameType => FundamentalFrameType.HeaderFrame;

        public string HeaderData { get; set; }
    }

    internal class CommandFrame : ChannelFrame, ICommandFrame
    {
        public override FundamentalFrameType FrameType => FundamentalFrameType.CommandFrame;

        public DeviceCommand Command { get; set; }
    }

    internal class ChannelValue : IPhasorValue, IAnalogValue, IDigitalValue, IFrequencyValue
    {
        public IMeasurement[] Measurements { get; set; }

        public ChannelDefinition Definition { get; set; }

        IPhasorDefinition IPhasorValue.Definition => Definition;

        IAnalogDefinition IAnalogValue.Definition => Definition;

        IDigitalDefinition IDigitalValue.Definition => Definition;

        public double Real { get; set; }

        public double Imaginary { get; set; }
    }

    internal class DataCell : IDataCell
    {
        public ushort IDCode => ConfigurationCell.IDCode;

        public ushort StatusFlags { get; set; }

        public IConfigurationCell ConfigurationCell { get; set; }

        public IFrequencyValue FrequencyValue { get; set; }

        public PhasorValueCollection PhasorValues { get; } = new PhasorValueCollection();

        public AnalogValueCollection AnalogValues { get; } = new AnalogValueCollection();

        public DigitalValueCollection DigitalValues { get; } = new DigitalValueCollection();
    }
}

// Stand-in for GSF.TimeSeries (Grid Solutions Framework; no registry serves it): measurements, their keys and
// the frames a concentrator groups them into.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GSF.TimeSeries
{
    public interface IMeasurement
    {
        MeasurementMetadata Metadata { get; set; }

        MeasurementKey Key { get; }

        double Value { get; set; }

        Ticks Timestamp { get; set; }
    }

    public class Measurement : IMeasurement
    {
        public MeasurementMetadata Metadata { get; set; }

        public MeasurementKey Key => Metadata?.Key;

        public double Value { get; set; }

        public Ticks Timestamp { get; set; }
    }

    /// <summary>
    /// A signal: its id, its source name ("station.type.label...") and a number; one key per signal id.
    /// </summary>
    public class MeasurementKey
    {
        private static readonly ConcurrentDictionary<Guid, MeasurementKey> _keys = new ConcurrentDictionary<Guid, MeasurementKey>();

        private MeasurementKey(Guid signalID, string source, ulong id)
        {
            SignalID = signalID;
            Source = source;
            ID = id;
            Metadata = new MeasurementMetadata(this);
        }

        public Guid SignalID { get; }

        public string Source { get; }

        public ulong ID { get; }

        public MeasurementMetadata Metadata { get; }

        public static MeasurementKey LookUpOrCreate(Guid signalID, string source, ulong id)
        {
            return _keys.GetOrAdd(signalID, s => new MeasurementKey(s, source, id));
        }

        public override string ToString() => Source + ":" + ID;
    }

    public class MeasurementMetadata
    {
        public MeasurementMetadata(MeasurementKey key)
        {
            Key = key;
        }

        public MeasurementKey Key { get; }
    }

    public interface IFrame
    {
        Ticks Timestamp { get; }

        IDictionary<MeasurementKey, IMeasurement> Measurements { get; }
    }

    public class Frame : IFrame
    {
        public Frame(Ticks timestamp)
        {
            Timestamp = timestamp;
            Measurements = new ConcurrentDictionary<MeasurementKey, IMeasurement>();
        }

        public Ticks Timestamp { get; }

        public IDictionary<MeasurementKey, IMeasurement> Measurements { get; }
    }

    public enum DownsamplingMethod
    {
        LastReceived,
        Closest,
        Filtered,
        BestQuality,
    }
}

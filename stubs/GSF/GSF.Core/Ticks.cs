// Stand-in for GSF.Core (Grid Solutions Framework; no registry serves it): a time as DateTime ticks.
using System;

namespace GSF
{
    public struct Ticks : IComparable<Ticks>, IEquatable<Ticks>
    {
        public const long PerSecond = TimeSpan.TicksPerSecond;

        public readonly long Value;

        public Ticks(long value)
        {
            Value = value;
        }

        public Ticks(DateTime value)
        {
            Value = value.Ticks;
        }

        public static implicit operator long(Ticks ticks) => ticks.Value;

        public static implicit operator Ticks(long value) => new Ticks(value);

        public static implicit operator DateTime(Ticks ticks) => new DateTime(ticks.Value, DateTimeKind.Utc);

        public static implicit operator Ticks(DateTime value) => new Ticks(value.Ticks);

        public int CompareTo(Ticks other) => Value.CompareTo(other.Value);

        public bool Equals(Ticks other) => Value == other.Value;

        public override bool Equals(object obj) => obj is Ticks other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => new DateTime(Value, DateTimeKind.Utc).ToString("yyyy-MM-dd HH:mm:ss.fffffff");
    }
}

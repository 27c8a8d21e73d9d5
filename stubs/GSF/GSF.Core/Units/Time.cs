// Stand-in for GSF.Core (Grid Solutions Framework; no registry serves it): a time span in seconds.
using System;

namespace GSF.Units
{
    public struct Time
    {
        private readonly double _value;

        public Time(double value)
        {
            _value = value;
        }

        public static implicit operator double(Time time) => time._value;

        public Ticks ToTicks() => new Ticks((long)(_value * TimeSpan.TicksPerSecond));
    }
}

using System;
using System.Globalization;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;

namespace FENROBEX.Data.Measurements
{
    /// <summary>
    /// The interval a measurement is synchronized on: one of the IntervalSynchronized values, or
    /// ISX with a length of its own in seconds. ToString gives the enum name ("IS10MIN") or "ISX"
    /// and the length ("ISX2.5"), the form the parameter codes and map files are parsed from.
    /// </summary>
    public class SyncInterval : ICloneable, IEquatable<SyncInterval>
    {
        public SyncInterval(IntervalSynchronized syncIntervalEnum)
        {
            SyncIntervalEnum = syncIntervalEnum;
            TimeIntervalInSec = IntervalSynchronizedUtils.GetTimeIntervalSecondsFromResolution(syncIntervalEnum);
        }

        public SyncInterval(double timeIntervalInSec)
        {
            SyncIntervalEnum = IntervalSynchronized.ISX;
            TimeIntervalInSec = timeIntervalInSec;
        }

        /// <summary>
        /// The sync whose fixed length is timeIntervalInSec, or ISX with that length when no
        /// IntervalSynchronized value has it.
        /// </summary>
        public static SyncInterval GetSyncEnum(double timeIntervalInSec)
        {
            foreach (IntervalSynchronized sync in Enum.GetValues(typeof(IntervalSynchronized)))
            {
                if (IntervalSynchronizedUtils.GetTimeIntervalSecondsFromResolution(sync) == timeIntervalInSec)
                    return new SyncInterval(sync);
            }
            return new SyncInterval(timeIntervalInSec);
        }

        /// <summary>
        /// Parses the ToString form: an IntervalSynchronized name, or "ISX" and the length.
        /// </summary>
        public SyncInterval(string syncIntervalSTR)
            : this(MeasurementParameterFactory.GetSyncIntervalFromString(syncIntervalSTR))
        {
        }

        public SyncInterval(SyncInterval syncInterval)
        {
            SyncIntervalEnum = syncInterval.SyncIntervalEnum;
            TimeIntervalInSec = syncInterval.TimeIntervalInSec;
        }

        public IntervalSynchronized SyncIntervalEnum { get; private set; }

        /// <summary>
        /// NaN for ISN, which has no fixed length.
        /// </summary>
        public double TimeIntervalInSec { get; private set; }

        public object Clone()
        {
            return new SyncInterval(this);
        }

        public bool Equals(SyncInterval other)
        {
            if (other == null || SyncIntervalEnum != other.SyncIntervalEnum)
                return false;
            return SyncIntervalEnum != IntervalSynchronized.ISX || TimeIntervalInSec.Equals(other.TimeIntervalInSec);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SyncInterval);
        }

        public override int GetHashCode()
        {
            return SyncIntervalEnum == IntervalSynchronized.ISX ? TimeIntervalInSec.GetHashCode() : SyncIntervalEnum.GetHashCode();
        }

        public override string ToString()
        {
            if (SyncIntervalEnum == IntervalSynchronized.ISX)
                return SyncIntervalEnum.ToString() + TimeIntervalInSec.ToString(CultureInfo.InvariantCulture);
            return SyncIntervalEnum.ToString();
        }
    }
}

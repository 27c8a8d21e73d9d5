/*
 * Defines an immutable pair of PQZDateTime values, compared by their TicksTelroLor values, and a
 * generic mutable start and end pair.
 */
using TelroLor;
using System;

namespace FENROBEX.CommonUI.Data {
    public class PQZDateTimeRange : IEquatable<PQZDateTimeRange> {
        public PQZDateTimeRange(PQZDateTime start, PQZDateTime end) {
            Start = start;
            End = end;
        }

        public PQZDateTime Start { get; private set; }
        public PQZDateTime End { get; private set; }

        /// <summary>
        /// Two ranges are equal when both their start and end TicksTelroLor values match.
        /// </summary>
        public bool Equals(PQZDateTimeRange other) {
            if (Start.TicksTelroLor != other.Start.TicksTelroLor) {
                return false;
            }

            if (End.TicksTelroLor != other.End.TicksTelroLor) {
                return false;
            }

            return true;
        }

        public override int GetHashCode() {
            return Start.GetHashCode() ^ End.TicksDateTimeFormat.GetHashCode();
        }

        /// <summary>
        /// Builds a new range from the same Start and End values.
        /// </summary>
        public PQZDateTimeRange Clone() {
            return new PQZDateTimeRange(Start, End);
        }
    }

    /// <summary>
    /// Plain holder with settable ends; nothing checks that Start comes before End.
    /// </summary>
    public class Range<T> {

        T _start;
        T _end;

        public Range(T start, T end) {
            _start = start;
            _end = end;
        }

        public T Start {
            get {
                return _start;
            }

            set {
                _start = value;
            }
        }

        public T End {
            get {
                return _end;
            }

            set {
                _end = value;
            }
        }
    }
}

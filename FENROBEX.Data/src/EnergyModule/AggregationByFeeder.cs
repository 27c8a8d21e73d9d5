/*
 * Builds a category for aggregating by feeder, taking the feeder's name as its display name. It
 * keeps the feeder identity object and exposes its server URL, component ID and feeder ID. Two
 * instances are equal when all three identity parts and the name match.
 */
using System;

using FENROBEX.Data.Common;

namespace FENROBEX.Data.EnergyModule
{
    public class AggregationByFeeder : CategoryBase
    {
        private FeederIdObject _feeder;
        public AggregationByFeeder(FeederIdObject feeder, string units) : base(feeder.GetFeederName(), units)
        {
            _feeder = feeder;
        }

        public string ServerURL { get { return _feeder.ServerURL; } }
        public Guid ComponentID { get { return _feeder.ComponentID; } }
        public UInt32 FeederID { get { return _feeder.FeederID; } }

        public override bool Equals(CategoryBase other)
        {
            AggregationByFeeder otherAsAggregationByFeeder = other as AggregationByFeeder;
            if (otherAsAggregationByFeeder == null)
                return false;
            return ServerURL == otherAsAggregationByFeeder.ServerURL && ComponentID == otherAsAggregationByFeeder.ComponentID && FeederID == otherAsAggregationByFeeder.FeederID && base.Equals(other);
        }
        public override int GetHashCode()
        {
            // ServerURL is in Equals but not in the hash. Equal objects still hash the same,
            // because they share every part that is hashed.
            return ComponentID.GetHashCode() ^ FeederID.GetHashCode() ^ base.GetHashCode();
        }
    }
}

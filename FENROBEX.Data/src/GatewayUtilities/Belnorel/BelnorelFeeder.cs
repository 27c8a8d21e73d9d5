/*
 * Pairs a feeder name with a long ID, and bases equality and hash code on the ID alone, so feeders
 * with equal IDs but different names compare equal.
 */
using System;

namespace FENROBEX.Data.GatewayUtilities.Belnorel
{
    /// <summary>
    /// BelnorelFeeder - name and index of the feeder 
    /// </summary>
    public class BelnorelFeeder
    {
        /// <summary>
        /// feeder name
        /// </summary>
        public string FeederName { get; private set; }

        /// <summary>
        /// feeder ID
        /// </summary>
        public long FeederID { get; private set; }

        public BelnorelFeeder(string feederName, long feederID)
        {
            FeederName = feederName;
            FeederID = feederID;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            BelnorelFeeder feeder = (BelnorelFeeder)obj;

            // FeederName is ignored, so feeders (A, 5) and (B, 5) are equal and hash alike.
            if (FeederID.Equals(feeder.FeederID))
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return FeederID.GetHashCode();
        }
    }
}

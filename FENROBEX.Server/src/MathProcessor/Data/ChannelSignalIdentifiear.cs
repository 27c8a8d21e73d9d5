/*
 * Identifies a signal by a channel number paired with a Guid, on top of the half-cycle flag held
 * in the base class, so it can act as a dictionary key. Equality, hashing and both clone methods
 * all use that same pair together with the flag.
 */
using System;

namespace FENROBEX.Server.MathProcessor.Data
{
    public class ChannelSignalIdentifiear : SignalIdentifier
    {
        /// <summary>
        /// Tuple compares its items by value, so two separately built tuples holding the same
        /// channel and Guid are equal.
        /// </summary>
        Tuple<uint, Guid> _channelAndCompID;

        public ChannelSignalIdentifiear(Tuple<uint,Guid> channelAndCompID, bool isHalfCycle) : base( isHalfCycle)
        {
            _channelAndCompID = channelAndCompID;
        }

        public Tuple<uint,Guid> Channel { get { return _channelAndCompID; } }

        /// <summary>
        /// Returns false for null or for any other SignalIdentifier subtype, then compares the
        /// tuple, then lets the base compare the half-cycle flag; all three checks must pass.
        /// </summary>
        public override bool Equals(object obj)
        {

            ChannelSignalIdentifiear other = obj as ChannelSignalIdentifiear;

            if (other == null)
            {
                return false;
            }

            if (!_channelAndCompID.Equals(other.Channel))
            {
                return false;
            }


            return base.Equals(obj);
        }

        /// <summary>
        /// bool hashes to 1 or 0, so the flag only flips the lowest bit of the tuple hash; the
        /// full-cycle and half-cycle forms of one channel get different hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return _channelAndCompID.GetHashCode() ^ _isHalfCycle.GetHashCode();
        }

        public override string ToString()
        {
            return "channel : " + _channelAndCompID.Item1.ToString() + " comp id:" + _channelAndCompID.Item2.ToString()+ "Is half cycle : " + _isHalfCycle.ToString();
        }

        public override SignalIdentifier Clone()
        {
            return new ChannelSignalIdentifiear(_channelAndCompID, IsHalfCycle);
        }

        /// <summary>
        /// Example: an identifier for channel 4 with IsHalfCycle true yields a copy equal to the
        /// full-cycle identifier for channel 4 with the same Guid.
        /// </summary>
        public override SignalIdentifier CloneWithHalfCycleFalse()
        {
            return new ChannelSignalIdentifiear(_channelAndCompID, false);
        }

       
    }
}

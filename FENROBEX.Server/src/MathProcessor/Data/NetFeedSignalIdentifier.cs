/*
 * Identifies a signal by source, network, feeder and phase, plus the inherited half-cycle flag,
 * for use as a dictionary key. The four fields are set once in a constructor and have no setters,
 * so hash and equality stay stable while the identifier is in use. IsCurrent sorts each phase
 * value it knows into a true group or a false group and throws for any other value.
 */
using FENROBEX.Data.Measurements.Enums;
using System;

namespace FENROBEX.Server.MathProcessor.Data
{
    public class NetFeedSignalIdentifier : SignalIdentifier
    {
        /// <summary>
        /// None of these fields is written after construction; Equals, GetHashCode and both clone
        /// methods read them.
        /// </summary>
        private uint _source;
        private uint _netID;
        private uint _feederID;
        private PhaseMeasurementEnum _phase;

        /// <summary>
        /// Full constructor; both clone methods call it, so the source ID carries over to copies.
        /// </summary>
        public NetFeedSignalIdentifier(uint sourceID,uint networkID, uint feederID, PhaseMeasurementEnum phase, bool isHalfCycle) : base (isHalfCycle)
        {
            _netID = networkID;
            _feederID = feederID;
            _phase = phase;
            _source = sourceID;

        }

        /// <summary>
        /// Omits the source and fixes it at 1, so an identifier built here equals one from the full
        /// constructor only when that one was given source 1.
        /// </summary>
        public NetFeedSignalIdentifier(uint networkID, uint feederID, PhaseMeasurementEnum phase, bool isHalfCycle) : base(isHalfCycle)
        {
            _netID = networkID;
            _feederID = feederID;
            _phase = phase;
            _source = 1;

        }

        public uint SourceID { get { return _source; } }
        public uint NetworkID { get { return _netID; } }

        public uint FeederID { get { return _feederID; } }

        public PhaseMeasurementEnum Phase { get { return _phase; } }

        /// <summary>
        /// Evaluated on each read from the stored phase; it takes no part in equality or hashing.
        /// </summary>
        public bool IsCurrent {
            get
            {
                switch (_phase)
                {
                  
                       // Phases in this group, including the DIFF values and the shield values
                       // that follow, make IsCurrent true.
                       case PhaseMeasurementEnum.L1:
                       case PhaseMeasurementEnum.L2:
                       case PhaseMeasurementEnum.L3:
                       case PhaseMeasurementEnum.N:
                       case PhaseMeasurementEnum.INDIVIDUAL_A:
                       case PhaseMeasurementEnum.INDIVIDUAL_B:
                       case PhaseMeasurementEnum.INDIVIDUAL_C:
                       case PhaseMeasurementEnum.NET_1:
                       case PhaseMeasurementEnum.NET_2:
                       case PhaseMeasurementEnum.INDIVIDUAL_NET_1:
                       case PhaseMeasurementEnum.INDIVIDUAL_NET_2:

                       case PhaseMeasurementEnum.DIFF_N_TO_NET_1:
                       case PhaseMeasurementEnum.DIFF_N_TO_NET_2:
                       case PhaseMeasurementEnum.DIFF_NET_1_TO_NET_2:
                       case PhaseMeasurementEnum.DIFF_NET_1_TO_N:
                       case PhaseMeasurementEnum.DIFF_NET_2_TO_N:
                       case PhaseMeasurementEnum.DIFF_NET_2_TO_NET_1:
                       case PhaseMeasurementEnum.DIFF_NET_1_TO_ALL:
                       case PhaseMeasurementEnum.DIFF_NET_2_TO_ALL:
                      
                       case PhaseMeasurementEnum.NATURAL_SUM_SHIELD:
                       case PhaseMeasurementEnum.VIRTUAL_SHIELD:
                       case PhaseMeasurementEnum.NATURAL_SUM_SHIELD_DERIVATION:
                           return true;

                    
                        // Phases in this group make IsCurrent false.
                        case PhaseMeasurementEnum.L12:
                        case PhaseMeasurementEnum.L1N:
                        case PhaseMeasurementEnum.L2N:
                        case PhaseMeasurementEnum.L23:
                        case PhaseMeasurementEnum.L3N:
                        case PhaseMeasurementEnum.L31:
                        case PhaseMeasurementEnum.L211:
                        case PhaseMeasurementEnum.L212:
                        case PhaseMeasurementEnum.L3N2:
                        case PhaseMeasurementEnum.L311:
                        case PhaseMeasurementEnum.L312:
                        case PhaseMeasurementEnum.L1_2:
                        case PhaseMeasurementEnum.L2_2:
                        case PhaseMeasurementEnum.L3_2:
                        case PhaseMeasurementEnum.N2:
                        case PhaseMeasurementEnum.INDIVIDUAL_A2:
                        case PhaseMeasurementEnum.INDIVIDUAL_B2:
                        case PhaseMeasurementEnum.INDIVIDUAL_C2:
                        case PhaseMeasurementEnum.L1N2:
                        case PhaseMeasurementEnum.L2N2:
                        case PhaseMeasurementEnum.L3N22:
                        case PhaseMeasurementEnum.L3N21:
                        case PhaseMeasurementEnum.L1_SHIELD:
                        case PhaseMeasurementEnum.L2_SHIELD:
                        case PhaseMeasurementEnum.L3_SHIELD:
                        case PhaseMeasurementEnum.INDIVIDUAL_A_SHIELD:
                        case PhaseMeasurementEnum.INDIVIDUAL_B_SHIELD:
                        case PhaseMeasurementEnum.INDIVIDUAL_C_SHIELD:
                              return false;

                        // Any phase value not listed above throws NotSupportedException rather
                        // than falling into either group, so a new enum member must be added to
                        // one group before IsCurrent is read for it.
                        default: throw new NotSupportedException();
                }
            }

        }
        /// <summary>
        /// Checks the type first, then source, network, feeder and phase in that order, returning
        /// at the first difference; base.Equals then compares the half-cycle flag. A
        /// ChannelSignalIdentifiear never equals this type because the cast yields null.
        /// </summary>
        public override bool Equals(object obj)
        {

            NetFeedSignalIdentifier other = obj as NetFeedSignalIdentifier;

            if (other == null)
            {
                return false;
            }

            if (!_source.Equals(other.SourceID))
            {
                return false;
            }

            if (!_netID.Equals(other.NetworkID))
            {
                return false;
            }

            if (!_feederID.Equals(other.FeederID))
            {
                return false;
            }

            if (!_phase.Equals(other.Phase))
            {
                return false;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// XOR of all five hashes: equal identifiers always hash alike, but distinct ones can
        /// collide. For example, network 1 with feeder 2 and network 2 with feeder 1 give 1^2 = 2^1
        /// when the other fields match.
        /// </summary>
        public override int GetHashCode()
        {
            return _source.GetHashCode() ^ _netID.GetHashCode() ^ _feederID.GetHashCode() ^ _phase.GetHashCode() ^ _isHalfCycle.GetHashCode();
        }
        /// <summary>
        /// Leaves out the source ID, so identifiers that differ only in source print the same text.
        /// </summary>
        public override string ToString()
        {
            return "network : " + _netID.ToString() + "feeder : " + _feederID.ToString() + "phase :" + _phase.ToString() + " Is half cycle : " + _isHalfCycle.ToString();
        }
        public override SignalIdentifier Clone()
        {
            return new NetFeedSignalIdentifier(_source,_netID, _feederID, _phase, this.IsHalfCycle);
        }

        /// <summary>
        /// Keeps all four fields and forces the flag to false, giving the key of the matching
        /// full-cycle signal.
        /// </summary>
        public override SignalIdentifier CloneWithHalfCycleFalse()
        {

            return new NetFeedSignalIdentifier(_source,_netID, _feederID, _phase, false);
        }
    }


}

/*
 * Wiring topologies numbered from 1. Unknown is 0 and is therefore the default.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum NetworkTopology:int
    {
        SingleLN = 1,

        SingleLL,

        Delta,

        Wye,

        Two_Phase_TR = 5,
        /// <summary>
        /// The Unused6 to Unused40 placeholders hold the numbers 6 to 40. This is what makes
        /// LowVoltageRadial land on 41 without an initializer.
        /// </summary>
        Unused6 = 6,
        Unused7,
        Unused8,
        Unused9,
        Unused10,
        Unused11,
        Unused12,
        Unused13,
        Unused14,
        Unused15,
        Unused16,
        Unused17,
        Unused18,
        Unused19,
        Unused20,
        Unused21,
        Unused22,
        Unused23,
        Unused24,
        Unused25,
        Unused26,
        Unused27,
        Unused28,
        Unused29,
        Unused30,
        Unused31,
        Unused32,
        Unused33,
        Unused34,
        Unused35,
        Unused36,
        Unused37,
        Unused38,
        Unused39,
        Unused40,
        LowVoltageRadial,
        /// <summary>
        /// Declared late but pinned to 0, it does not shift any other member.
        /// </summary>
        NetworkTopologyUnknown = 0,
        // Names the server and other parts use.
        TRI = 42,
        ARON = 43,
        Split = 44
    }
}

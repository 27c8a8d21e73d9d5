/*
 * Wiring arrangements of the measured network, numbered from 1: SingleLN, SingleLL, Delta, Wye and
 * Two_Phase_TR. Values 6 to 40 are named Unused placeholders, so every number from 1 to 40 maps to
 * a member, while default(NetworkTopology) is 0 and has no name.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum NetworkTopology
    {
        SingleLN = 1,
        SingleLL = 2,
        Delta = 3,
        Wye = 4,
        Two_Phase_TR = 5,
        Unused6 = 6,
        Unused7 = 7,
        Unused8 = 8,
        Unused9 = 9,
        Unused10 = 10,
        Unused11 = 11,
        Unused12 = 12,
        Unused13 = 13,
        Unused14 = 14,
        Unused15 = 15,
        Unused16 = 16,
        Unused17 = 17,
        Unused18 = 18,
        Unused19 = 19,
        Unused20 = 20,
        Unused21 = 21,
        Unused22 = 22,
        Unused23 = 23,
        Unused24 = 24,
        Unused25 = 25,
        Unused26 = 26,
        Unused27 = 27,
        Unused28 = 28,
        Unused29 = 29,
        Unused30 = 30,
        Unused31 = 31,
        Unused32 = 32,
        Unused33 = 33,
        Unused34 = 34,
        Unused35 = 35,
        Unused36 = 36,
        Unused37 = 37,
        Unused38 = 38,
        Unused39 = 39,
        Unused40 = 40
    }
}

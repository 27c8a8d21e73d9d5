namespace FENROBEX.Mobile.Data.Enums
{
    /// <summary>
    /// The channel numbers the G4 gateway gives the device's inputs in its configuration and measurement
    /// parameters: the network feeder, its voltage inputs (NETWORK..NETWORK4), the clamps (CLAMP1..CLAMP5,
    /// numbered as the device's JSON numbers them) with the phases of the three-phase clamps, and the internal
    /// clamps. NONE is a clamp the device reports that has no gateway channel.
    /// </summary>
    public enum GatewayChannel : uint
    {
        NONE = 0,
        NETWORK = 1,
        NETWORK2 = 2,
        NETWORK3 = 3,
        NETWORK4 = 4,
        CLAMP1 = 11,
        CLAMP2 = 12,
        CLAMP3 = 13,
        CLAMP4 = 14,
        CLAMP5 = 15,
        CLAMP1_A = 21,
        CLAMP1_B = 22,
        CLAMP1_C = 23,
        CLAMP2_A = 31,
        CLAMP2_B = 32,
        CLAMP2_C = 33,
        INT_CLAMP = 41,
        INT_CLAMP2 = 42,
        NET_FEEDER = 100
    }
}

namespace FENROBEX.Data.Binary.Enums
{
    /// <summary>
    /// Known structures of the UB user bits
    /// </summary>
    public enum ChannelControlBitsType : int
    {
        /// <summary>
        /// Values fit in three bits; 0 keeps the previous factor.
        /// </summary>
        SameFactor = 0,
        FactorIncreased = 0x01,
        FactorDecreased = 0x02,
        NewFactorWithAmplitude = 0x03,
        ZeroAmplitude = 0x04,
        NewFactorWithOutAmplitude = 0x05
    }
}

namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Define the types of the Base Frequency
    /// </summary>
    public enum BaseFrequencyEnum : int
    {
        /// <summary>
        /// Values 0 to 2 map to 50, 60 and 400 Hz bases. The number is not the frequency itself.
        /// </summary>
        Base50Freq = 0,
        Base60Freq = 1,
        Base400Ferq = 2,
        // Names the server and other parts use.
        Hz_50 = 3,
        HZ_60 = 4,
        Hz50 = 5,
        Hz60 = 6,
        Hz400 = 7,
        Base50 = 8,
        Base60 = 9,
        Hz_60 = 10,
        HZ50 = 11,
        HZ60 = 12,
        Freq50Hz = 13,
        Freq60Hz = 14,
        BASE_FREQUENCY_400HZ = 15
    }
}

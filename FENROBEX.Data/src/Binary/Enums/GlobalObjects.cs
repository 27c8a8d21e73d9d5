namespace FENROBEX.Data.Binary.Enums
{
    /// <summary>
    /// Contains some of the global objects
    /// </summary>
    public static class GlobalObjects
    {
        /// <summary>
        /// Maximum ration time drifted to sample rate
        /// </summary>
        public const double MAX_DATACHUNK_TIMEDRIFT_RATIO = 0.05;
        /// <summary>
        /// Maximum value of cycles in digital compressed representation when 9 bits are allocated.
        /// Will be used to store control bits
        /// </summary>
        public const ushort MAX_CYCLES_IN_NINE_BIT_REPRESENTATION = 511;
        /// <summary>
        /// In every float number in  the first bytes  2 bits are allocated  to store the meausment quality
        /// </summary>
        public const int CONTROL_BITS_LENGHT = 2;
        /// <summary>
        /// Index of channel used to store frequency. We have to push this number to LCR as well
        /// </summary>
        public const int FREQUENCY_CHANNEL_NUMBER = 192;

    }
}

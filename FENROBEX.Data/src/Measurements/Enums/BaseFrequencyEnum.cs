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
        Base400Ferq = 2
    }
}

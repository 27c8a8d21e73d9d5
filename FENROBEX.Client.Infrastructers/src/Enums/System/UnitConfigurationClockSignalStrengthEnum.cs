using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums.System
{
    /// <summary>
    /// Values that represents clock signal strength.
    /// </summary>
    public enum UnitConfigurationClockSignalStrengthEnum : byte
    {
        /// <summary>
        /// Clock signal strength is Perfect.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_Perfect", "Perfect")]
        Perfect = 7,

        /// <summary>
        /// Clock signal strength is Excellent.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_Excellenet", "Excellent")]
        Excellent = 6,

        /// <summary>
        /// Clock signal strength is Good.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_Good", "Good")]
        Good = 5,

        /// <summary>
        /// Clock signal strength is Fine.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_Fine", "Fine")]
        Fine = 4,

        /// <summary>
        /// Clock signal strength is Moderate.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_Moderate", "Moderate")]
        Moderate = 3,

        /// <summary>
        /// Clock signal strength is Poor.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_Poor", "Poor")]
        Poor = 2,

        /// <summary>
        /// Clock signal strength is Bad.
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_Bad", "Bad")]
        Bad = 1,

        /// <summary>
        /// Clock is not synchronized (Clock source returned timeout).
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_NoSync", "No Sync")]
        NoSync = 0,

        /// <summary>
        /// There is no information about clock source signal
        /// </summary>
        [LocalizedDescription("Inf_UnitConfigurationClockSignalStrengthEnum_NA", "N/A")]
        NA = 255
    }
}

using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums.Investigation
{
    /// <summary>
    /// Specifies list of the compliance reports column types
    /// </summary>
    public enum IEEE1366ColumnType
    {
        /// <summary>
        /// Component name
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_ComponentName", "Component Name")]
        ComponentName,

        /// <summary>
        /// Feeder name
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_FeederName", "Feeder Name")]
        FeederName,

        /// <summary>
        ///  Customers Served
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_CS", "CS")]
        CS,

        /// <summary>
        ///  Customers Interrupted
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_CI", "CI")]
        CI,

        /// <summary>
        ///  Customer Minutes Interrupted
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_CMI", "CMI (sec)")]
        CMI,

        /// <summary>
        ///  System Average Interruption Duration Index
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_SAIDI", "SAIDI")]
        SAIDI,

        /// <summary>
        ///  System Average Interruption Frequency Index
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_SAIFI", "SAIFI")]
        SAIFI,

        /// <summary>
        ///  Customer Average Interruption Duration Index
        /// </summary>
        [LocalizedDescription("Investigation_IEEE1366ColumnType_CAIDI", "CAIDI")]
        CAIDI,
        // Names the server and other parts use.
        Indice,
        IndiceName,
        Standard,
        DateTime,
        Value,
        Unit,
        Units,
        Description
    }
}

/*
 * Int-backed configuration group identifiers; groups 0 to 19 have fixed values and most carry a
 * localization key with display text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.Enums
{
    public enum ConfigurationGroupEnum
    {

        [LocalizedDescription("Common_ConfigurationGroupEnum_General", "General")]
        General = 0,
        [LocalizedDescription("Common_ConfigurationGroupEnum_Network", "Network")]
        Network = 1,
        [LocalizedDescription("Common_ConfigurationGroupEnum_Device", "Device")]
        Device = 2,
        [LocalizedDescription("Common_ConfigurationGroupEnum_DataBase", "DataBase")]
        DataBase = 3,
        [LocalizedDescription("Common_ConfigurationGroupEnum_ExternalDataBase", "External DataBase")]
        ExternalDataBase = 4,
        [LocalizedDescription("Common_ConfigurationGroupEnum_FileFetcher", "FileFetcher")]
        FileFetcher = 5,
        [LocalizedDescription("Common_ConfigurationGroupEnum_DataFetcher", "DataFetcher")]
        DataFetcher = 6,
        /// <summary>
        /// ParametersSelection and PowerQuality show the same text, "Power quality", but differ in
        /// key and value.
        /// </summary>
        [LocalizedDescription("Common_ConfigurationGroupEnum_ParametersSelection", "Power quality")]
        ParametersSelection = 7,
        /// <summary>
        /// HistoricalData, BinaryData, Processing, Channel, Data and NoGroup carry no
        /// LocalizedDescription attribute.
        /// </summary>
        HistoricalData = 8,
        [LocalizedDescription("Common_ConfigurationGroupEnum_PowerQuality", "Power quality")]
        PowerQuality = 9,
        BinaryData = 10,
        Processing = 11,
        Channel = 12,
        Data = 13,
        [LocalizedDescription("Common_ConfigurationGroupEnum_GroupNotDefined", "Other")]
        GroupNotDefined = 14,
        [LocalizedDescription("Common_ConfigurationGroupEnum_DataAcquisitionAndProcessing", "Data Acquisition & Processing")]
        DataAcquisitionAndProcessing = 15,
        [LocalizedDescription("Common_ConfigurationGroupEnum_QuerySettings", "Query settings")]
        QuerySettings = 16,
        [LocalizedDescription("Common_ConfigurationGroupEnum_Communication", "Communication")]
        Communication = 17,
        NoGroup = 18,
        [LocalizedDescription("Common_ConfigurationGroupEnum_Energy", "Energy")]
        Energy = 19,
        /// <summary>
        /// The debug entry is pinned at 255, so the members after it count on from Common at 256 up
        /// to ADDITIONAL_FIELDS at 261; this needs the int backing, as a byte enum could not hold
        /// values above 255.
        /// </summary>
        ______DEBUG_____ = 255,
        Common,
        Information,
        G5,
        Profibus,
        // Names the server and other parts use.
        PQ_SQL,
        ADDITIONAL_FIELDS
    }
}

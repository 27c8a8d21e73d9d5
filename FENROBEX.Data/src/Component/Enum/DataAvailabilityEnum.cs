/*
 * Byte-backed choice between binary (0) and historical (1) data, each tagged with a localization
 * key and display text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Component.Enum
{
    public enum DataAvailabilityEnum : byte
    {
        [LocalizedDescription("Common_DataAvailabilityEnum_Binary", "Binary")]
        Binary = 0,
        [LocalizedDescription("Common_DataAvailabilityEnum_Historical", "Historical")]
        Historical = 1,
    }
}

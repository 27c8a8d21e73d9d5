/*
 * Byte-backed choice between pulling and pushing data, where Push takes the implicit value 1.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.Enums
{
    public enum DataFetchTypeEnum : byte 
    {
        [LocalizedDescription("Common_StandardConfiguration_DataFetchTypeEnum", "Pull")]
        Pull = 0,
        [LocalizedDescription("Common_StandardConfiguration_DataFetchTypeEnum", "Push")]
        Push
    }
}

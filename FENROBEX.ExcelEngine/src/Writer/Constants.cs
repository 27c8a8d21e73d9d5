/*
 * Defines two enums: the three kinds of Excel sheet, and the two quantity types, each with a
 * localization key and English text.
 */
using FENROBEX.Translator.Utils;
using TelroLor;

namespace FENROBEX.ExcelEngine.Writer
{
    public enum ExcelSheetTypeEnum
    {
        ConfigurationSheet,
        DataSheet,
        EventsLogSheet
    }

    public enum QuantityType
    {
        [LocalizedDescription("Investigation_QuantityType_MinMax", "Min/Max")]
        MinMax = 0,
        [LocalizedDescription("Investigation_QuantityType_Avg", "Average")]
        Avg = 1
    }
}

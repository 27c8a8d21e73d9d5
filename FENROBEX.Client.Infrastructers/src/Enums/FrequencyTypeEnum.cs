/*
 * The member names and labels give the frequency in hertz as "50", "60" and "400". The enum values
 * themselves are 0, 1 and 2, not frequencies.
 */
using System.Xml.Serialization;
using FENROBEX.Translator.Utils;
namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Frequency type enum
    /// </summary>
    public enum FrequencyTypeEnum
    {
        [LocalizedDescription("Inf_FrequencyTypeEnum_HZ_50", "50")]
        HZ_50,
        [LocalizedDescription("Inf_FrequencyTypeEnum_HZ_60", "60")]
        HZ_60,
        [LocalizedDescription("Inf_FrequencyTypeEnum_HZ_400", "400")]
        HZ_400
    }
}

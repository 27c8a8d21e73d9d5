using FENROBEX.Translator.Utils;

namespace FENROBEX.Tasks.ExportPQZMessages
{
    /// <summary>
    /// Backed by a byte with explicit values, so stored or passed option numbers stay fixed; each
    /// option's display text is looked up by key with an English fallback.
    /// </summary>
    public enum ExportDataOptions : byte
    {
        /// <summary>
        /// Save all data as a single file
        /// </summary>
        [LocalizedDescription("ExportPQZ_ExportDataOptions_SaveAsSingleFile", "Save as single file")]
        SaveAsSingleFile = 0,
        /// <summary>
        /// Save one file per day
        /// </summary>
        [LocalizedDescription("ExportPQZ_ExportDataOptions_SaveFilePerDay", "Save file per day")]
        SaveFilePerDay = 1

    }
}

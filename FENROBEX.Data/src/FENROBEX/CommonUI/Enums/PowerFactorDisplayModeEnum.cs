/*
 * Power factor display modes, Load or Source, each with a localization key and default English
 * text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum PowerFactorDisplayModeEnum
    {
        [LocalizedDescription("Investigation_PowerFactorDisplayMode_Load", "Load")]
        Load,
        [LocalizedDescription("Investigation_PowerFactorDisplayMode_Source", "Source")]
        Source
    }
}

namespace FENROBEX.Data.G3.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    ///  Configure Power Fail detection mode
    ///  Select what type of Power Fail detection is used
    ///  Select enable or disable
    /// </summary>
    public enum Error10ModeEnum : ushort
    {
        /// <summary>
        /// Values 0 to 2 are explicit. Disable is 2 here, the same position as in the other error
        /// mode enums.
        /// </summary>
        [LocalizedDescription("Common_G3_Error10Mode_Standard", "Standard operation")]
        Standard = 0,
        [LocalizedDescription("Common_G3_Error10Mode_Sensitive", "Sensitive operation")]
        Sensitive = 1,
        [LocalizedDescription("Common_G3_Error10Mode_Disable", "Disable")]
        Disable = 2
    }
}

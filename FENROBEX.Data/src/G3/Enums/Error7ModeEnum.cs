namespace FENROBEX.Data.G3.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Specifies the the type of the Error7Mode for G3
    /// </summary>
    public enum Error7ModeEnum : ushort
    {
        /// <summary>
        /// N.O. is 0 and N.C. is 1, and the display text pairs each with a system type. Disable is
        /// 2.
        /// </summary>
        [LocalizedDescription("Common_G3_Error7Mode_NO", "EQ systems (N.O. relay)")]
        NO = 0,
        [LocalizedDescription("Common_G3_Error7Mode_NC", "SY systems (N.C. relay)")]
        NC = 1,
        [LocalizedDescription("Common_G3_Error7Mode_Disable", "Disable")]
        Disable = 2
    }
}

namespace FENROBEX.Data.G3.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Defines the different types of G3 specific Error6Status
    /// </summary>
    public enum Error6StatusEnum : ushort
    {
        /// <summary>
        /// This is a two-state status with NoError as 0. An unset ushort therefore reads as
        /// NoError.
        /// </summary>
        [LocalizedDescription("Common_G3_Error6Status_NoError", "No Error")]
        NoError = 0,
        [LocalizedDescription("Common_G3_Error6Status_Error", "Error")]
        Error = 1
    }
}

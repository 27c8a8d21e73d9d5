using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Enums.Export
{
    /// <summary>
    /// Words wrapping text options
    /// </summary>
    public enum WordWrappingTextType
    {
        /// <summary>
        /// Inline is 0, so it is the default value of this enum.
        /// </summary>
        Inline = 0,
        Behind = 1,
    }
}

namespace FENROBEX.Excel
{

    /// <summary>
    /// Kind of block placed on a sheet; Data is explicitly zero, so it is the default value.
    /// </summary>
    public enum ExcelDataBlockType
    {
        /// <summary>
        /// Used for Table data block
        /// </summary>
        Data = 0,
        /// <summary>
        /// Used for Image data block
        /// </summary>
        Image,
        /// <summary>
        /// Used for Spacing (blank) data block
        /// </summary>
        Spacing

    }

    public enum ExcelSheetDirectionType
    {
        /// <summary>
        /// RTL is zero, so an unset direction defaults to right-to-left.
        /// </summary>
        RTL = 0,
        LTR,
        AUTO,
        // Names the server and other parts use.
        Vertical
    }
}

namespace FENROBEX.ComtradeEngine.Emuns
{
    /// <summary>
    /// Written for the build: the data type written for a digital channel; COMTRADE status
    /// channels are written as Numeric.
    /// </summary>
    enum DigitalDataType : byte
    {
        Numeric
    }
}

namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// AUTOMATIC is 0, so it is the default value of an unset field.
    /// </summary>
    public enum CalculationTypeEnum
    {
        AUTOMATIC = 0,
        FORCE_RAW_DATA = 1,
        FORCE_DB_DATA = 2,
        Interpolar
    }
}

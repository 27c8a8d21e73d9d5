namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Plain enum with implicit values 0 to 4, so inserting a member shifts every later value.
    /// </summary>
    public enum TableType
    {
        Simple,
        MultiChannel,
        StatusItem,
        Binary,
        Unknown
    }
}

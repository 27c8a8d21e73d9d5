namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// What a Word template element is filled from; a template element names it in its
    /// DataSourseType property.
    /// </summary>
    public enum DataSourceType
    {
        None,
        WidgetsAndTables
    }
}

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// None is the default sender in the IDataSourceBase setters.
    /// </summary>
    public enum DataVisualStateUpdatedEventSender
    {
        None,
        ParameterTree,
        Chart
    }
}

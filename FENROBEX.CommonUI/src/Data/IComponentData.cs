namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// One component's reply to a chart data request (measurements, statistics, events or
    /// configurations); the chart data sources cast it to the kind they asked for.
    /// </summary>
    public interface IComponentData
    {
    }
}

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Any widget the export can lay out; the exporters test it for the chart, billing or table
    /// provider it also is.
    /// </summary>
    public interface IWidgetCommonLayoutProvider
    {
    }
}

/*
 * Names the part of the UI that raised a visual state change. None is 0 and is the default sender
 * in IDataSourceBase; Undefined is a separate member.
 */
namespace FENROBEX.CommonUI.Enums
{
    public enum DataVisualStateUpdatedEventSender
    {
        None,
        ParameterTree,
        Chart,
        // Names the server and other parts use.
        AutomaticDefinition,
        OtherSender,
        ResultsDataWindow,
        SeriesDataSource,
        Behavior,
        Curve,
        ComponentSeriesDataSource,
        ScatterChart,
        GridSelectedDataStateManager,
        WajeaSelection,
        StatisticsChart,
        Undefined,
        Widget,
        View,
        GraphStateChange,
        ViewModel
    }
}

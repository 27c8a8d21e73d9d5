/*
 * Reports which chart options changed in one event. Plain bools always carry a value, while
 * nullable members default to null in a new struct, letting a sender set only the options it
 * touches.
 */
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Investigation.Data {
    public struct ChartOptionsEventArgs {
        public bool IsLegendBoxVisibilityChanged;
        public bool IsBackgroundColorChanged;
        public NavigationModeEnum? NavigationMode;
        public bool IsChartDisplayModeChanged;
        public bool? IsChartTitleUpdated;
        public bool? IsChartParametersUpdated;
        public CommonUI.Enums.MeasurementParameterSortingType? ParameterSortingType;
        public bool? ResetZoom;
        public bool? CopyChartToClipboard;
        public bool? ExportChartToImage;
        public bool? ExportChartToMSExcel;
        public bool? LastChart;
    }
}

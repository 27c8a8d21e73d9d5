/*
 * Contract for an exportable chart: its data source, display name and mode, plus extra data
 * fetched asynchronously by type.
 */
using System.Threading.Tasks;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data;

namespace FENROBEX.CommonUI.Data
{
    public interface IChartLayoutProvider : IWidgetCommonLayoutProvider, IImageProvider
    {
        ChartDataSourceBase ChartDataSource { get; }

        string ChartDisplayName { get; }

        ChartDisplayMode ChartDisplayMode { get; }

        Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType);
    }
}

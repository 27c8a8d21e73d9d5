/*
 * Exports chart data by opening the target path with FileMode.Create and passing that stream to
 * the exporter that ExportDataFactory gives for the chosen type. The exporter also receives the
 * chart layout provider, the workspace's scale units and the optional template path.
 */
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using System.IO;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class ExportDataDialogViewModelChart : ExportDataDialogViewModelBase
    {
        private IChartLayoutProvider _layoutProvider;

        public ExportDataDialogViewModelChart(string filePath, ExportDataType exportDataType, ILoggerFacade logger, IChartLayoutProvider layoutProvider, string templateFilePath = null)
                : base(filePath, exportDataType, logger, templateFilePath)
        {
            _layoutProvider = layoutProvider;
        }

        protected override PQZStatus DoExportData()
        {
            PQZStatus status;
            // FileMode.Create either creates the file or truncates an existing one. The using
            // block disposes the stream even when the exporter throws, and the exception then
            // reaches the base class, which maps it to a status.
            using (var fileStream = new System.IO.FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite))
                status = ExportDataFactory.Create(_exportDataType).ExportFromChart(fileStream, _layoutProvider,
                                                FENROBEXClientWorkspace.Instance.InvestigationSettings.ScaleUnits, _templateFilePath);

            return status;
        }
    }
}

/*
 * Exports a single view. The factory's exporter writes to a newly created file stream using the
 * view layout provider, the workspace's scale units and the optional template. A Doc export is
 * then reopened and resaved through Word.
 */
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using System.IO;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class ExportDataDialogViewModelView : ExportDataDialogViewModelBase
    {
        private IViewLayoutProvider _viewLayoutProvider;

        public ExportDataDialogViewModelView(string filePath, ExportDataType exportDataType, ILoggerFacade logger, IViewLayoutProvider viewLayoutProvider, string templateFilePath = null)
                : base(filePath, exportDataType, logger, templateFilePath)
        {
            _viewLayoutProvider = viewLayoutProvider;
        }

        protected override PQZStatus DoExportData()
        {
            PQZStatus status;
            // The last argument to ExportFromView is passed as null. The stream is disposed once
            // the exporter returns or throws.
            using (var fileStream = new FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite))
                status = ExportDataFactory.Create(_exportDataType)
                                        .ExportFromView(fileStream, _viewLayoutProvider,
                                        FENROBEXClientWorkspace.Instance.InvestigationSettings.ScaleUnits, 
                                        _templateFilePath, null);
            // This runs only for Doc, after the stream has been disposed, and it does not alter
            // the returned status.
            if (_exportDataType == ExportDataType.Doc)
                SaveDocWithWordApplication();

            return status;
        }

    }
}

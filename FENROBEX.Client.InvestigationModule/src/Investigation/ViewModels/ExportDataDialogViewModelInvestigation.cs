/*
 * Exports a whole investigation. Data is first preloaded for the chosen type, then the factory's
 * exporter writes to a freshly created file stream. For Doc exports, the closed file is then
 * resaved through Word.
 */
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using System.IO;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class ExportDataDialogViewModelInvestigation : ExportDataDialogViewModelBase
    {
        private IInvestigationLayoutProvider _investigationLayoutProvider;

        public ExportDataDialogViewModelInvestigation(string filePath, ExportDataType exportDataType, ILoggerFacade logger, IInvestigationLayoutProvider investigationLayoutProvider, string templatePath = null)
                : base(filePath, exportDataType, logger, templatePath)
        {
            _investigationLayoutProvider = investigationLayoutProvider;
        }

        protected override PQZStatus DoExportData()
        {
            // Preloading happens before the file is created, so a failure here leaves any existing
            // file at the path untouched.
            _investigationLayoutProvider.PreloadData(_exportDataType);
            
            PQZStatus status;
            using (var fileStream = new FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite))
                status = ExportDataFactory.Create(_exportDataType)
                                        .ExportFromInvestigation(fileStream, _investigationLayoutProvider,
                                        FENROBEXClientWorkspace.Instance.InvestigationSettings.ScaleUnits, _templateFilePath);

            // Because the using block has ended, the stream is already closed and Word can open
            // the file. The status returned is the exporter's, whatever the Word step does.
            if (_exportDataType == ExportDataType.Doc)
                SaveDocWithWordApplication();

            return status;
        }

    }
}

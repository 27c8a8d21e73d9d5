/*
 * Maps an ExportDataType value to a new exporter behind IExportData, choosing among Excel, Word
 * and PDF; each call builds a fresh instance.
 */
using DocumentFormat.OpenXml.Packaging;
using FENROBEX.CommonUI.Enums;
using System;

namespace FENROBEX.CommonUI.Data
{
    public static class ExportDataFactory
    {
        public static IExportData Create(ExportDataType exportType)
        {
            switch (exportType)
            {
                case ExportDataType.Excel:
                    return new ExportToMSExcel();

                case ExportDataType.Word:
                    return new ExportToWord();

                case ExportDataType.PDF:
                    return new ExportToPDF();

                default:
                    // Any other value, including an undefined integer cast to the enum, ends in
                    // NotSupportedException naming that value.
                    throw new NotSupportedException("export Type: " + exportType.ToString());
            }
        }
    }
}

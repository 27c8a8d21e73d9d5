/*
 * Saves a chart image to a file path or a stream.
 */
using System.IO;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Investigation.Interfaces {
    public interface IExportChartToImage {
        void SaveAs(string filePath);
        string GetSupportedFileTypesFilter();
        void Export(Stream stream);
    }
}

// Part of the stand-in for DevExpress WPF grid (DevExpress.Xpf.Grid), which no registry serves here: writes a grid's
// visible columns and rows as a one-sheet Excel workbook (cells as inline strings or numbers), for TableView.ExportToXlsx.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;

namespace DevExpress.Xpf.Grid
{
    internal static class XlsxWriter
    {
        public static void Write(Stream stream, DataControlBase control)
        {
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                Add(archive, "[Content_Types].xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                    "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>" +
                    "</Types>");
                Add(archive, "_rels/.rels",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                    "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/>" +
                    "</Relationships>");
                Add(archive, "xl/workbook.xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                    "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">" +
                    "<sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Add(archive, "xl/_rels/workbook.xml.rels",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                    "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/>" +
                    "</Relationships>");
                Add(archive, "xl/worksheets/sheet1.xml", Sheet(control));
            }
        }

        private static string Sheet(DataControlBase control)
        {
            var sheet = new StringBuilder();
            sheet.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            sheet.Append("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            if (control != null)
            {
                var columns = control.Columns.Where(c => c.Visible).ToList();
                sheet.Append("<row>");
                foreach (var column in columns)
                {
                    AppendCell(sheet, column.ActualColumnChooserHeaderCaption);
                }
                sheet.Append("</row>");

                var rows = control.ItemsSource as IEnumerable;
                if (rows != null)
                {
                    foreach (object row in rows)
                    {
                        sheet.Append("<row>");
                        foreach (var column in columns)
                        {
                            AppendCell(sheet, DataControlBase.GetFieldValue(row, column.FieldName));
                        }
                        sheet.Append("</row>");
                    }
                }
            }
            sheet.Append("</sheetData></worksheet>");
            return sheet.ToString();
        }

        private static void AppendCell(StringBuilder sheet, object value)
        {
            if (value is double || value is float || value is int || value is long || value is decimal || value is short)
            {
                sheet.Append("<c><v>").Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append("</v></c>");
            }
            else
            {
                sheet.Append("<c t=\"inlineStr\"><is><t>").Append(SecurityElement.Escape(Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty)).Append("</t></is></c>");
            }
        }

        private static void Add(ZipArchive archive, string name, string content)
        {
            var entry = archive.CreateEntry(name);
            using (var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
            {
                writer.Write(content);
            }
        }
    }
}

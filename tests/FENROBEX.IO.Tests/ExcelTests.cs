using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FENROBEX.Excel;
using Xunit;

namespace FENROBEX.IO.Tests
{
    public class ExcelTests
    {
        [Fact]
        public void ExportedWorkbookReadsBackWithItsTable()
        {
            var block = new ExcelDataBlock { IsDisplayAsTable = true };
            block.ColumnsHeaders.AddRange(new[] { "Time", "Site", "V1" });
            block.ColumnsCellValues.AddRange(new[] { CellValues.Date, CellValues.String, CellValues.Number });
            block.DataRows.Add(new List<string> { "2024-03-01 10:15:00+02:00", "North", "230.5" });
            block.DataRows.Add(new List<string> { "not a date+02:00", "South", "229" });
            var sheet = new ExcelDataSheet { SheetName = "Voltage", SheetDirection = ExcelSheetDirectionType.LTR };
            sheet.ExcelBlocks.Add(new ExcelSpacingBlock(2));
            sheet.ExcelBlocks.Add(block);
            var data = new ExcelData();
            data.ExcelSheets.Add(sheet);

            var stream = new MemoryStream();
            ExcelEngine.ExportToExcel(stream, data);

            stream.Position = 0;
            using (var document = SpreadsheetDocument.Open(stream, false))
            {
                var workbook = document.WorkbookPart;
                Assert.Equal("Voltage", workbook.Workbook.Descendants<Sheet>().Single().Name.Value);
                var worksheet = workbook.WorksheetParts.Single();
                // the spacing block leaves rows 1 and 2 empty: the header is row 3
                var rows = worksheet.Worksheet.Descendants<Row>().ToList();
                Assert.Equal(new uint[] { 3, 4, 5 }, rows.Select(r => r.RowIndex.Value));
                Assert.Equal(new[] { "Time", "Site", "V1" }, rows[0].Elements<Cell>().Select(c => c.CellValue.Text));

                // a date loses its zone suffix and becomes a date-time styled number; text that is no date stays as it is
                var stamp = rows[1].Elements<Cell>().First();
                Assert.Equal(CellValues.Number, stamp.DataType.Value);
                Assert.Equal(1u, stamp.StyleIndex.Value);
                Assert.Equal(new System.DateTime(2024, 3, 1, 10, 15, 0).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture), stamp.CellValue.Text);
                Assert.Equal("not a date+02:00", rows[2].Elements<Cell>().First().CellValue.Text);
                Assert.Equal("229", rows[2].Elements<Cell>().Last().CellValue.Text);

                var table = worksheet.TableDefinitionParts.Single().Table;
                Assert.Equal("A3:C5", table.Reference.Value);
                Assert.Equal(new[] { "Time", "Site", "V1" }, table.Descendants<TableColumn>().Select(c => c.Name.Value));
            }
        }

        [Fact]
        public void DateWithAZoneDesignatorZKeepsItsTime()
        {
            var block = new ExcelDataBlock();
            block.ColumnsHeaders.Add("Time");
            block.ColumnsCellValues.Add(CellValues.Date);
            block.DataRows.Add(new List<string> { "2024-03-01 10:15:30Z" });
            var sheet = new ExcelDataSheet { SheetName = "Voltage", SheetDirection = ExcelSheetDirectionType.LTR };
            sheet.ExcelBlocks.Add(block);
            var data = new ExcelData();
            data.ExcelSheets.Add(sheet);

            var stream = new MemoryStream();
            ExcelEngine.ExportToExcel(stream, data);

            stream.Position = 0;
            using (var document = SpreadsheetDocument.Open(stream, false))
            {
                var stamp = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>().Last().Elements<Cell>().First();
                Assert.Equal(CellValues.Number, stamp.DataType.Value);
                Assert.Equal(new System.DateTime(2024, 3, 1, 10, 15, 30).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture), stamp.CellValue.Text);
            }
        }
    }
}

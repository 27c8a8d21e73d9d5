/*
 * Writes an in-memory description of workbooks (sheets made of data blocks, images and blank
 * spacing) to a stream as an XLSX file using the Open XML SDK. ExportToExcel builds the package,
 * installs one shared stylesheet and then, sheet by sheet, walks the blocks in order, passing a
 * running one-based row index by reference so each block starts on the row after the previous one
 * ends. Data blocks become a header row plus typed data rows and, optionally, an Excel table;
 * image blocks become PNG pictures anchored to a cell; spacing blocks only skip rows. A table
 * counter is shared across all sheets so every table in the workbook gets its own id and name.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Sheets = DocumentFormat.OpenXml.Spreadsheet.Sheets;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using Sheet = DocumentFormat.OpenXml.Spreadsheet.Sheet;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Columns = DocumentFormat.OpenXml.Spreadsheet.Columns;
using Column = DocumentFormat.OpenXml.Spreadsheet.Column;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using Table = DocumentFormat.OpenXml.Spreadsheet.Table;
using TableColumn = DocumentFormat.OpenXml.Spreadsheet.TableColumn;
using DocumentFormat.OpenXml;

namespace FENROBEX.Excel
{
    /// <summary>
    /// Stateless exporter; the only shared values are the two layout defaults below, and the table
    /// counter lives in a local of ExportToExcel, so separate calls do not affect each other.
    /// </summary>
    public static class ExcelEngine
    {
        /// <summary>
        /// Width, in Excel character units, given to every column from the first to the widest data
        /// block's column count.
        /// </summary>
        private static readonly double DEFAULT_COLUMN_WIDTH = 25.0;
        /// <summary>
        /// Used both as the sheet's default row height in points and as the divisor that turns an
        /// image's pixel height into a number of rows to skip.
        /// </summary>
        private static readonly double DEFAULT_ROW_HEGHT = 15.5;

        /// <summary>
        /// Builds the whole workbook in one pass and returns OK once the package is written; any
        /// exception from the SDK, the blocks or image loading propagates to the caller instead of
        /// producing a different status.
        /// </summary>
        public static PQZStatus ExportToExcel(Stream stream, ExcelData exportData)
        {
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var wbp = document.AddWorkbookPart();
                // The workbook element must exist before the Sheets collection can be appended to
                // it.
                wbp.Workbook = new Workbook();

                var sheets = document.WorkbookPart.Workbook.AppendChild(new Sheets());

                // The stylesheet is created once per workbook, so the cell StyleIndex values used
                // later (for example 1 for date-time cells) refer to positions in the CellFormats
                // list built by CreateStyleSheet.
                var workbookStylesPart = wbp.AddNewPart<WorkbookStylesPart>();
                workbookStylesPart.Stylesheet = CreateStyleSheet();
                workbookStylesPart.Stylesheet.Save();
                // Starts at 1 and is advanced by InsertDataToWorksSheetPart for each table, across
                // all sheets, so table ids and the "table_N" names stay unique in the workbook.
                uint currTableID = 1;
                for (int i = 0; i < exportData.ExcelSheets.Count; i++)
                {
                    ExcelDataSheet sheet = exportData.ExcelSheets[i];
                    var wsp = wbp.AddNewPart<WorksheetPart>();
                    var worksheetContainer = new Worksheet();
                    // Only RTL and LTR add a SheetViews element; any other direction value leaves
                    // the worksheet without one, so the application's default view applies.
                    switch (sheet.SheetDirection)
                    {
                        case ExcelSheetDirectionType.RTL:
                            SheetViews views = new SheetViews();
                            SheetView view = new SheetView
                            {
                                RightToLeft = true,
                                WorkbookViewId = 0U
                            };
                            views.Append(view);
                            worksheetContainer.Append(views);
                            break;

                        case ExcelSheetDirectionType.LTR:
                            SheetViews viewsLTR = new SheetViews();
                            SheetView viewLTR = new SheetView
                            {
                                RightToLeft = false,
                                WorkbookViewId = 0U
                            };
                            viewsLTR.Append(viewLTR);
                            worksheetContainer.Append(viewsLTR);
                            break;
                    }
                    wsp.Worksheet = worksheetContainer;
                    // Starts at 1 so a sheet with no data blocks, or only image and spacing
                    // blocks, still gets a column range of A:A.
                    int maxNumOfColumns = 1;
                    foreach (IExcelDataBlock dataBlock in sheet.ExcelBlocks)
                    {
                        // Only data blocks count toward the width; image and spacing blocks never
                        // widen the column range.
                        if ((dataBlock as ExcelDataBlock) != null && (dataBlock as ExcelDataBlock).ColumnsHeaders.Count > maxNumOfColumns)
                        {
                            maxNumOfColumns = (dataBlock as ExcelDataBlock).ColumnsHeaders.Count;
                        }
                    }
                    Columns lstColumns = new Columns();
                    // A single Column element covers the range 1..maxNumOfColumns; for example
                    // three blocks with 2, 5 and 4 headers give one entry for columns 1 to 5, each
                    // DEFAULT_COLUMN_WIDTH wide.
                    lstColumns.Append(CreateColumnData(1, (uint)maxNumOfColumns, DEFAULT_COLUMN_WIDTH));
                    wsp.Worksheet.Append(lstColumns);
                    // SheetData is appended after Columns because the worksheet schema requires
                    // the cols element to come before sheetData; all block writers later look
                    // SheetData up with GetFirstChild.
                    worksheetContainer.Append(new SheetData());
                    worksheetContainer.SheetFormatProperties = new SheetFormatProperties()
                    {
                        DefaultRowHeight = DEFAULT_ROW_HEGHT,
                        CustomHeight = true
                    };
                    int rowIndex = 1;// XLSX table indexes are one based
                    // Blocks are written in list order and each branch advances rowIndex itself; a
                    // block of any other type writes nothing and does not move the row.
                    foreach (IExcelDataBlock dataBlock in sheet.ExcelBlocks)
                    {
                        if (dataBlock is ExcelDataBlock)
                        {
                            InsertDataToWorksSheetPart((dataBlock as ExcelDataBlock), wsp, ref rowIndex, ref currTableID);
                        }
                        else if (dataBlock is ExcelImageBlock)
                        {
                            InsertImageToWorksSheetPart(wsp, (dataBlock as ExcelImageBlock), ref rowIndex, 1);
                        }
                        else if (dataBlock is ExcelSpacingBlock)
                        {
                            ExcelSpacingBlock spacingBlock = dataBlock as ExcelSpacingBlock;
                            // A spacing block only leaves empty rows; for example rowIndex 14 with
                            // NumOfRows 2 makes the next block start on row 16.
                            rowIndex += spacingBlock.NumOfRows;
                        }
                    }
                    // Id is the relationship id linking this sheet entry to its WorksheetPart, and
                    // SheetId is the one-based position, so the first sheet gets 1 and the second
                    // 2.
                    var sheetData = new Sheet()
                    {
                        Id = document.WorkbookPart.GetIdOfPart(wsp),
                        SheetId = new UInt32Value((uint)(i + 1)),
                        Name = sheet.SheetName
                    };
                    sheets.AppendChild(sheetData);
                }

                // Sheets are written to the workbook XML only after every worksheet has been
                // filled, so the saved Sheets list matches the parts created in the loop.
                wbp.Workbook.Save();

                // Close the document.
                document.Close();
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Builds the single stylesheet; the order of the items in each list is what later code
        /// refers to by index, so inserting or reordering entries changes which style a given
        /// StyleIndex or FontId picks.
        /// </summary>
        private static Stylesheet CreateStyleSheet()
        {
            Stylesheet styleSheet = new Stylesheet();

            #region Fonts
            // Font index 0 is the default used by almost every format; index 1 is used only by the
            // title format.
            Font font1 = new Font();// Default font
            FontName fontName1 = new FontName(); fontName1.Val = StringValue.FromString("Calibri");
            FontSize fontSize1 = new FontSize(); fontSize1.Val = DoubleValue.FromDouble(11);
            font1.FontName = fontName1;
            font1.FontSize = fontSize1;
            Font font2 = new Font();// Title font
            FontName fontName2 = new FontName(); fontName2.Val = StringValue.FromString("Palatino Linotype");
            FontSize fontSize2 = new FontSize(); fontSize2.Val = DoubleValue.FromDouble(18);
            font2.FontName = fontName2;
            font2.FontSize = fontSize2;
            Fonts fonts = new Fonts(); fonts.Append(font1); fonts.Append(font2);
            fonts.Count = UInt32Value.FromUInt32((uint)fonts.ChildElements.Count);
            #endregion

            #region Fills
            // Fill 0 (none) and fill 1 (gray125) occupy the two fill slots that spreadsheet
            // applications reserve, so the first custom solid fill lands at index 2, which is the
            // FillId used by the last two cell formats.
            Fill fill1 = new Fill();// Default fill
            PatternFill patternFill1 = new PatternFill();
            patternFill1.PatternType = PatternValues.None;
            fill1.PatternFill = patternFill1;
            Fill fill2 = new Fill();// Gray125 fill
            PatternFill patternFill2 = new PatternFill();
            patternFill2.PatternType = PatternValues.Gray125;
            fill2.PatternFill = patternFill2;
            Fill fill3 = new Fill();//Orange fill
            PatternFill patternFill3 = new PatternFill();
            patternFill3.PatternType = PatternValues.Solid;
            patternFill3.ForegroundColor = new ForegroundColor();
            // The solid fill uses the same RGB value for foreground and background, so the cell
            // shows one flat colour.
            patternFill3.ForegroundColor.Rgb = HexBinaryValue.FromString("00ff9728");
            patternFill3.BackgroundColor = new BackgroundColor();
            patternFill3.BackgroundColor.Rgb = patternFill3.ForegroundColor.Rgb;
            fill3.PatternFill = patternFill3;
            Fills fills = new Fills(); fills.Append(fill1); fills.Append(fill2); fills.Append(fill3);
            fills.Count = UInt32Value.FromUInt32((uint)fills.ChildElements.Count);
            #endregion

            #region Borders
            Borders borders = new Borders();
            // Border 0 has empty sides and is the default; border 1 draws thin lines on all four
            // sides and is used by the header and last-data formats.
            Border border1 = new Border();// Defualt border
            border1.LeftBorder = new LeftBorder();
            border1.RightBorder = new RightBorder();
            border1.TopBorder = new TopBorder();
            border1.BottomBorder = new BottomBorder();
            border1.DiagonalBorder = new DiagonalBorder();
            borders.Append(border1);
            Border border2 = new Border();// Thin border
            border2.LeftBorder = new LeftBorder(); border2.LeftBorder.Style = BorderStyleValues.Thin;
            border2.RightBorder = new RightBorder(); border2.RightBorder.Style = BorderStyleValues.Thin;
            border2.TopBorder = new TopBorder(); border2.TopBorder.Style = BorderStyleValues.Thin;
            border2.BottomBorder = new BottomBorder(); border2.BottomBorder.Style = BorderStyleValues.Thin;
            border2.DiagonalBorder = new DiagonalBorder();
            borders.Append(border2);
            borders.Count = UInt32Value.FromUInt32((uint)borders.ChildElements.Count);
            #endregion

            #region Formats
            // A single base cell style format that every cell format points to through FormatId 0.
            CellStyleFormats cellStyleFormats = new CellStyleFormats();
            CellFormat cellStyleFormat = new CellFormat() { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 };
            cellStyleFormats.Append(cellStyleFormat);
            cellStyleFormats.Count = UInt32Value.FromUInt32((uint)cellStyleFormats.ChildElements.Count);
            #endregion

            #region Style
            // Custom number format ids start at 164 because ids below that are reserved for
            // built-in formats; the four formats below therefore get ids 164 to 167 in this order.
            uint iExcelIndex = 164;
            NumberingFormats numberingFormats = new NumberingFormats();
            CellFormats cellFormats = new CellFormats();
            // Position 0 of CellFormats is the default style that cells without a StyleIndex use.
            CellFormat cellFormatDefaultStyle = new CellFormat() { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0 };
            cellFormats.Append(cellFormatDefaultStyle);
            NumberingFormat dateTimeFormat = new NumberingFormat();
            dateTimeFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            // The date part follows the short date pattern of the culture of the process running
            // the export, so the same data can show differently depending on where the file is
            // produced.
            string userShortDateFormatter = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToString().ToLower();
            dateTimeFormat.FormatCode = StringValue.FromString(userShortDateFormatter + " hh:mm:ss.000");
            numberingFormats.AppendChild(dateTimeFormat);
            NumberingFormat double40Format = new NumberingFormat();
            double40Format.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            double40Format.FormatCode = StringValue.FromString("#,##0.0000");
            numberingFormats.AppendChild(double40Format);
            NumberingFormat double20Format = new NumberingFormat();
            double20Format.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            double20Format.FormatCode = StringValue.FromString("#,##0.00");
            numberingFormats.AppendChild(double20Format);
            NumberingFormat textStringFormat = new NumberingFormat();
            textStringFormat.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
            textStringFormat.FormatCode = StringValue.FromString("@");
            numberingFormats.AppendChild(textStringFormat);

            // The cell formats end up at these indexes: 0 default, 1 date-time, 2 four decimals, 3
            // two decimals, 4 text, 5 title font, 6 bordered header, 7 filled two-decimal, 8
            // filled and bordered text; CreateGenericCell hard-codes index 1 for parsed dates.
            CellFormat dateTimeStyle = new CellFormat() { NumberFormatId = dateTimeFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(dateTimeStyle);
            CellFormat double40Style = new CellFormat() { NumberFormatId = double40Format.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(double40Style);
            CellFormat double20Style = new CellFormat() { NumberFormatId = double20Format.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(double20Style);
            CellFormat textStyle = new CellFormat() { NumberFormatId = textStringFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(textStyle);
            CellFormat titleStyle = new CellFormat() { NumberFormatId = textStringFormat.NumberFormatId, FontId = 1, FillId = 0, BorderId = 0, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(titleStyle);
            CellFormat headerStyle = new CellFormat() { NumberFormatId = textStringFormat.NumberFormatId, FontId = 0, FillId = 0, BorderId = 1, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(headerStyle);
            CellFormat columnDataRightBorderStyle = new CellFormat() { NumberFormatId = double20Format.NumberFormatId, FontId = 0, FillId = 2, BorderId = 0, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(columnDataRightBorderStyle);
            CellFormat columnLastDataStyle = new CellFormat() { NumberFormatId = textStringFormat.NumberFormatId, FontId = 0, FillId = 2, BorderId = 1, FormatId = 0, ApplyNumberFormat = BooleanValue.FromBoolean(true) };
            cellFormats.Append(columnLastDataStyle);
            // Each Count attribute is set from the number of children actually appended, so adding
            // a format only needs the Append call.
            numberingFormats.Count = UInt32Value.FromUInt32((uint)numberingFormats.ChildElements.Count);
            cellFormats.Count = UInt32Value.FromUInt32((uint)cellFormats.ChildElements.Count);
            #endregion

            #region CellStyles
            CellStyles cellStyles = new CellStyles(); CellStyle cellStyle = new CellStyle() { Name = StringValue.FromString("Normal"), FormatId = 0, BuiltinId = 0 }; cellStyles.Append(cellStyle);
            cellStyles.Count = UInt32Value.FromUInt32((uint)cellStyles.ChildElements.Count);
            #endregion

            //Add nodes to the Stylesheet
            styleSheet.Append(numberingFormats);
            // The children are appended in the order the stylesheet schema requires (numFmts,
            // fonts, fills, borders, cellStyleXfs, cellXfs, cellStyles, dxfs, tableStyles); moving
            // an Append changes that order.
            styleSheet.Append(fonts);
            styleSheet.Append(fills);
            styleSheet.Append(borders);
            styleSheet.Append(cellStyleFormats);
            styleSheet.Append(cellFormats);
            styleSheet.Append(cellStyles);

            DifferentialFormats differentialFormats = new DifferentialFormats();
            differentialFormats.Count = 0;
            styleSheet.Append(differentialFormats);

            TableStyles tableStyles = new TableStyles();
            tableStyles.Count = 0;
            // These defaults apply to tables and pivots that do not name a style; tables created
            // here always name TableStyleMedium2 explicitly.
            tableStyles.DefaultTableStyle = StringValue.FromString("TableStyleMedium9");
            tableStyles.DefaultPivotStyle = StringValue.FromString("PivotStyleLight16");
            styleSheet.Append(tableStyles);
            return styleSheet;
        }

        /// <summary>
        /// Writes one data block starting at rowIndex: a header row, then one row per entry of
        /// DataRows, and on return rowIndex points at the first row after the block. Every row
        /// length must not exceed ColumnsCellValues.Count, since that list is indexed by each row's
        /// cell position.
        /// </summary>
        private static void InsertDataToWorksSheetPart(ExcelDataBlock exportData
            , WorksheetPart wsp, ref int rowIndex, ref uint currTableID)
        {
            SheetData sheetData = wsp.Worksheet.GetFirstChild<SheetData>();
            // Rows are numbered from the caller's index; cells get no CellReference, so their
            // column is given only by their order within the row.
            UInt32 currRowIndex = (uint)rowIndex;
            Row headerContainerRow = new Row() { RowIndex = currRowIndex++ };
            foreach (string headerName in exportData.ColumnsHeaders)
            {

                // Null header names become empty text so the cell still exists and later header
                // cells keep their column position.
                headerContainerRow.AppendChild(CreateTextCell(headerName ?? string.Empty));
            }
            sheetData.AppendChild(headerContainerRow);

            foreach (List<string> rowData in exportData.DataRows)
            {
                Row dataRow = new Row() { RowIndex = currRowIndex++ };
                for (int i = 0; i < rowData.Count; i++)
                {
                    // The cell type for column i comes from ColumnsCellValues[i] and applies to
                    // every data row; null values become empty strings.
                    Cell cell = CreateGenericCell(exportData.ColumnsCellValues[i], rowData[i] ?? string.Empty);
                    dataRow.AppendChild(cell);
                }
                sheetData.AppendChild(dataRow);
            }
            wsp.Worksheet.Save();
            // The table is an overlay on rows already written: it adds a TableDefinitionPart,
            // registers it in the worksheet's TableParts and covers the header row and all data
            // rows.
            if (exportData.IsDisplayAsTable)
            {
                // Create a new TableDefinitionPart that holds the definition of the new table
                TableDefinitionPart tableDefinitionPart = wsp.AddNewPart<TableDefinitionPart>();
                string Table_Id = wsp.GetIdOfPart(tableDefinitionPart);
                TableParts tableParts = null;
                // A worksheet holds at most one TableParts element, so an existing one is reused
                // and its Count raised; a new one is created with Count 1 only for the first table
                // on the sheet.
                foreach (OpenXmlElement tablePart in wsp.Worksheet)
                {
                    if (tablePart is TableParts)
                    {
                        tableParts = tablePart as TableParts;
                        tableParts.Count++;
                        break;
                    }
                }
                if (tableParts == null)
                {
                    tableParts = new TableParts() { Count = 1 };
                    wsp.Worksheet.Append(tableParts);
                }
                TablePart tp = new TablePart() { Id = Table_Id };
                tableParts.Append(tp);
                string colStart = GetExcelColumnName(1);
                string colEnd = GetExcelColumnName(exportData.ColumnsHeaders.Count);
                // rowIndex still holds the header row here; for example a block starting on row 3
                // with 4 headers and 10 data rows gives "A3:D13", the header plus ten data rows.
                string reference = colStart + rowIndex + ":" + colEnd + (rowIndex + exportData.DataRows.Count);
                tableDefinitionPart.Table = new Table()
                {
                    Id = currTableID,
                    Name = "table_" + currTableID.ToString(),
                    DisplayName = "table_" + currTableID.ToString(),
                    Reference = reference,
                };
                // Incremented through the ref parameter so the next table, on this sheet or a
                // later one, gets the next id and name.
                currTableID++;
                // The auto filter covers the same range as the table, adding filter buttons to the
                // header row.
                AutoFilter autoFilter = new AutoFilter() { Reference = reference };

                tableDefinitionPart.Table.Append(autoFilter);
                TableColumns tableColumns = new TableColumns() { Count = (uint)exportData.ColumnsHeaders.Count };
                for (uint i = 1; i <= exportData.ColumnsHeaders.Count; i++)
                {
                    // Table column names are taken from the same header list that filled the
                    // header row, in the same order, so each TableColumn matches the text of its
                    // header cell.
                    TableColumn tableColumn = new TableColumn() { Id = i, Name = exportData.ColumnsHeaders.ElementAt((int)i - 1) };
                    tableColumns.Append(tableColumn);
                }
                tableDefinitionPart.Table.Append(tableColumns);
                // Rows are striped by the table style; first-column, last-column and column
                // stripes are turned off.
                TableStyleInfo tableStyleInfo = new TableStyleInfo() { Name = "TableStyleMedium2", ShowFirstColumn = false, ShowLastColumn = false, ShowRowStripes = true, ShowColumnStripes = false };
                tableDefinitionPart.Table.Append(tableStyleInfo);

                tableDefinitionPart.Table.Save();
                wsp.Worksheet.Save();
            }

            // With the example above, 3 + 1 header row + 10 data rows leaves rowIndex at 14.
            rowIndex = (int)currRowIndex;
        }

        /// <summary>
        /// Places one PNG image with its top-left corner at (rowIndex, columnIndex), both
        /// one-based, and moves rowIndex past it using an estimate from the image's pixel height.
        /// When width or height is null the size is taken from the bitmap and its resolution.
        /// </summary>
        private static void InsertImageToWorksSheetPart(WorksheetPart wsp,
            ExcelImageBlock imageProvider, ref int rowIndex, int columnIndex, long? width = null,
            long? height = null)
        {
            ImagePart imagePart;
            DrawingsPart drawingPart;
            DW.WorksheetDrawing worksheetDrawing;
            // The first image on a sheet creates the DrawingsPart; its image part is given the
            // same relationship id that the worksheet uses for the drawing part, which is what
            // makes the Drawing element added below point at the right part.
            if (wsp.DrawingsPart == null)
            {
                drawingPart = wsp.AddNewPart<DrawingsPart>();
                imagePart = drawingPart.AddImagePart(ImagePartType.Png, wsp.GetIdOfPart(drawingPart));
                worksheetDrawing = new DW.WorksheetDrawing();
            }
            else
            {
                // Later images reuse the sheet's DrawingsPart and its WorksheetDrawing, so all
                // pictures of a sheet live in one drawing.
                drawingPart = wsp.DrawingsPart;
                imagePart = drawingPart.AddImagePart(ImagePartType.Png);
                drawingPart.CreateRelationshipToPart(imagePart);
                worksheetDrawing = drawingPart.WorksheetDrawing;
            }

            int newHeight = rowIndex;

            using (MemoryStream stream = new MemoryStream())
            {
                // The image is written into the part from a fresh stream that is rewound first,
                // because the provider writes at the current position and FeedData reads from the
                // current position.
                imageProvider.GetImage(stream);
                stream.Seek(0, SeekOrigin.Begin);
                imagePart.FeedData(stream);
            }
            // Only the first image on the sheet adds the worksheet's Drawing element; later images
            // are reached through the same drawing.
            if (drawingPart.ImageParts.Count() == 1)
            {
                // If we just added a new DrawingsPart, we have to add the <Drawing> tag
                // that references this drawingsPart to the WorkSheet so Excel knows that
                // it has something to display
                DocumentFormat.OpenXml.Spreadsheet.Drawing drawing =
                    new DocumentFormat.OpenXml.Spreadsheet.Drawing();
                // For the first image this id equals the worksheet's relationship id for the
                // drawing part, set when the image part was added.
                drawing.Id = drawingPart.GetIdOfPart(imagePart);
                wsp.Worksheet.Append(drawing);
            }

            DW.NonVisualDrawingProperties nonVisualDrawingProperties =
                new DW.NonVisualDrawingProperties();
            // Every picture gets the same non-visual id and the name "Chart", whatever the image
            // shows.
            nonVisualDrawingProperties.Id = 1025U;
            nonVisualDrawingProperties.Name = "Chart";
            nonVisualDrawingProperties.Description = "Chart";

            A.PictureLocks pictureLocks = new A.PictureLocks();
            // Locking the aspect ratio keeps the picture from being distorted when resized in the
            // application.
            pictureLocks.NoChangeAspect = true;
            pictureLocks.NoChangeArrowheads = true;

            DW.NonVisualPictureDrawingProperties nonVisualPictureDrawingProperties =
                new DW.NonVisualPictureDrawingProperties();
            nonVisualPictureDrawingProperties.PictureLocks = pictureLocks;

            DW.NonVisualPictureProperties nonVisualPictureProperties =
                new DW.NonVisualPictureProperties();
            nonVisualPictureProperties.NonVisualDrawingProperties = nonVisualDrawingProperties;
            nonVisualPictureProperties.NonVisualPictureDrawingProperties = nonVisualPictureDrawingProperties;

            A.Stretch stretch = new A.Stretch();
            stretch.FillRectangle = new A.FillRectangle();

            DW.BlipFill blipFill = new DW.BlipFill();
            A.Blip blip = new A.Blip();
            // The blip refers to the image data through the drawing part's relationship id for
            // this image part.
            blip.Embed = drawingPart.GetIdOfPart(imagePart);
            blip.CompressionState = A.BlipCompressionValues.Print;
            blipFill.Blip = blip;
            blipFill.SourceRectangle = new A.SourceRectangle();
            blipFill.Append(stretch);

            A.Transform2D transform2D = new A.Transform2D();
            A.Offset offset = new A.Offset();
            offset.X = 0;
            offset.Y = 0;
            transform2D.Offset = offset;
            Bitmap fullimage = null;
            // The image is requested a second time and decoded as a Bitmap only to read its pixel
            // size and resolution; the bitmap is disposed once the sizes are computed.
            using (MemoryStream fullstream = new MemoryStream())
            {
                imageProvider.GetImage(fullstream);
                fullstream.Seek(0, SeekOrigin.Begin);
                fullimage = new Bitmap(fullstream);
            }
            A.Extents extents = new A.Extents();
            // Size is in EMUs, 914400 per inch, divided by the image's DPI to get EMUs per pixel;
            // at 96 DPI that factor is 9525, so an 800-pixel-wide image becomes 7,620,000 EMUs.
            // The factor is cast to long before multiplying, so a fractional factor is truncated.
            if (width == null)
                extents.Cx = fullimage.Width * (long)((float)914400 / fullimage.HorizontalResolution);
            else
                extents.Cx = width.Value;
            if (height == null)
                extents.Cy = fullimage.Height * (long)((float)914400 / fullimage.VerticalResolution);
            else
                extents.Cy = height.Value;
            // Rows to skip are pixel height / 15.5 / 4, floored, plus one; a 600-pixel-high image
            // gives floor(9.68) + 1 = 10 rows, so the next block starts ten rows further down.
            newHeight += (int)(System.Math.Floor((double)fullimage.Height / DEFAULT_ROW_HEGHT / 4) + 1);
            fullimage.Dispose();

            transform2D.Extents = extents;

            DW.ShapeProperties shapeProperties = new DW.ShapeProperties();
            shapeProperties.BlackWhiteMode = A.BlackWhiteModeValues.Auto;
            shapeProperties.Transform2D = transform2D;
            A.PresetGeometry presetGeometry = new A.PresetGeometry();
            presetGeometry.Preset = A.ShapeTypeValues.Rectangle;
            presetGeometry.AdjustValueList = new A.AdjustValueList();
            shapeProperties.Append(presetGeometry);
            shapeProperties.Append(new A.NoFill());
            DW.Picture picture = new DW.Picture();
            picture.NonVisualPictureProperties = nonVisualPictureProperties;
            picture.BlipFill = blipFill;
            picture.ShapeProperties = shapeProperties;

            // The anchor's extent repeats the picture's size, because a one-cell anchor fixes only
            // the top-left corner and takes the size from here.
            DW.Extent anchorExtent = new DW.Extent();
            anchorExtent.Cx = extents.Cx;
            anchorExtent.Cy = extents.Cy;

            DW.FromMarker fromMarker = new DW.FromMarker();
            // Marker rows and columns are zero-based while rowIndex and columnIndex are one-based,
            // hence the minus one; row 5, column 1 anchors at marker row 4, column 0.
            fromMarker.RowId = new DW.RowId((rowIndex - 1).ToString());
            fromMarker.ColumnId = new DW.ColumnId((columnIndex - 1).ToString());
            fromMarker.RowOffset = new DW.RowOffset("0");
            fromMarker.ColumnOffset = new DW.ColumnOffset("0");

            DW.OneCellAnchor oneCellAnchor = new DW.OneCellAnchor();
            oneCellAnchor.Append(fromMarker);
            oneCellAnchor.Extent = anchorExtent;
            oneCellAnchor.Append(picture);
            oneCellAnchor.Append(new DW.ClientData());

            worksheetDrawing.Append(oneCellAnchor);
            // The WorksheetDrawing is written back into the drawing part after each image so the
            // part contains every anchor added so far.
            worksheetDrawing.Save(drawingPart);
            wsp.Worksheet.Save();
            rowIndex = newHeight;
        }

        /// <summary>
        /// Returns one column definition spanning StartColumnIndex to EndColumnIndex, both
        /// one-based and inclusive, with the width marked as custom so it is not auto-sized.
        /// </summary>
        private static DocumentFormat.OpenXml.Spreadsheet.Column CreateColumnData(UInt32 StartColumnIndex, UInt32 EndColumnIndex, double ColumnWidth)
        {
            DocumentFormat.OpenXml.Spreadsheet.Column column;
            column = new DocumentFormat.OpenXml.Spreadsheet.Column();
            column.Min = StartColumnIndex;
            column.Max = EndColumnIndex;
            column.Width = ColumnWidth;
            column.CustomWidth = true;
            return column;
        }


        /// <summary>
        /// Converts a one-based column number to letters in bijective base 26: 1 is "A", 26 is "Z",
        /// 28 is "AB". Zero or negative input returns an empty string.
        /// </summary>
        private static string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                // Subtracting one before the remainder makes 1..26 map to A..Z with no zero digit;
                // for 28 the remainder is 1 ("B") and the next dividend is (28 - 1) / 26 = 1,
                // giving "A" in front.
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (int)((dividend - modulo) / 26);
            }
            return columnName;
        }


        /// <summary>
        /// Builds a cell of the requested type from text; only Date values get special handling,
        /// and every other type keeps the text as given, so Number cells need text in the numeric
        /// form the file format expects.
        /// </summary>
        private static Cell CreateGenericCell(CellValues valueType, string value)
        {
            /*
             * Format [0-9]*(.[0-9]*)?(Z|(\+|-)[0-9]{2} ?:[0-9]{2}')
             */
            Cell retVal = null;
            if (valueType == CellValues.Date)
            {
                // Values shorter than seven characters, and empty ones, are stored unchanged as a
                // Date-typed cell with no parsing.
                if (string.IsNullOrEmpty(value) || value.Length < 7)
                    retVal = new Cell()
                    {
                        DataType = valueType,
                        CellValue = new CellValue(value)
                    };
                else
                {
                    DateTime dt;
                    // A trailing "Z" or six-character zone suffix such as "+02:00" is dropped
                    // before parsing and never read. The parsed value is then stored as an
                    // OLE Automation date number with StyleIndex 1 (the date-time style), written
                    // in invariant culture so the decimal separator is always a dot.
                    bool canParse = DateTime.TryParse(value.Substring(0, value.EndsWith("Z") ? value.Length - 1 : value.Length - 6), out dt);
                    // If parsing fails, the original text, suffix included, is kept as a
                    // Date-typed cell, the same as for short values.
                    if (canParse)
                        retVal = new Cell()
                        {
                            DataType = CellValues.Number,
                            StyleIndex = 1,
                            CellValue = new CellValue(dt.ToOADate().ToString(CultureInfo.InvariantCulture))
                        };
                    else
                        retVal = new Cell()
                        {
                            DataType = valueType,
                            CellValue = new CellValue(value)
                        };
                }
            }
            else
            {
                retVal = new Cell()
                {
                    DataType = valueType,
                    CellValue = new CellValue(value)
                };
            }
            return retVal;
        }

        /// <summary>
        /// Header cells use the String type with the text as the cell value and no StyleIndex, so
        /// they take the default cell format.
        /// </summary>
        private static Cell CreateTextCell(string text)
        {
            Cell retVal = new Cell()
            {
                DataType = CellValues.String,
                CellValue = new CellValue(text)
            };
            return retVal;
        }
    }
}

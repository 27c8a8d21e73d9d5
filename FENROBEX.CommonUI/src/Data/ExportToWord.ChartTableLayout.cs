/*
 * Turns chart data into Word tables for export, using OpenXML elements. CreateChartTableLayout
 * builds one Table. It sets the borders, then a width: full page, a fixed DXA width taken from a
 * percentage setting and split evenly across the header columns, or automatic. It then appends the
 * optional column grid, the header row and the data rows, in that order. The header and row
 * builders read text style and background colour from the same word element. For measurement
 * parameter charts, components and parameters are flattened into two index-aligned lists and
 * chunked, and one WordTableData is built per chunk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.Data
{
    /// <inheritdoc />
    public partial class ExportToWord : IExportData
    {
        /// <summary>
        /// Returns a single-element list holding the finished table. When a fixed width is
        /// computed, the header and body cells receive the same per-column DXA width, so the grid
        /// and cells agree.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateChartTableLayout (WordTableData tableData, WordElementBase wordElement, bool isFullPageWidth = true, WordElementBase trendSummarySettings = null)
        {
            var table = new Table ();
            var tableProperties = new TableProperties ();
            var columnWidth = 0;
            var columnsHeadersCount = 0;

            var tableBorders = CreateChartTableLayoutBorder (wordElement);
            tableProperties.Append (tableBorders);

            if (isFullPageWidth)
            {

                // The OOXML pct unit is fiftieths of a percent, so 5000 means 100% of the
                // available width.
                var tableWidth = new TableWidth { Width = "5000", Type = TableWidthUnitValues.Pct };
                tableProperties.Append (tableWidth);
            }
            else
            {
                // Reached only when not full width. Without a trend summary element or its Width
                // property, the table falls back to automatic width below.
                if (trendSummarySettings != null && trendSummarySettings.TryGetPropertyValue (WordElementPropertyType.Width, out var imageWidthString))
                {
                    // A value such as "80%" becomes "80", parses to 80 and then to 0.8. If parsing
                    // fails, the factor stays at 1, which gives the whole maximum page width.
                    if (!double.TryParse (imageWidthString.Replace ("%", "").Trim (), out var width))
                    {
                        width = 1d;
                    }
                    else
                    {
                        // Since the Width stored in the layout is in %, we need to calculate the %age here, where we will be compensating for the Margin also
                        width /= 100.0;
                    }

                    // The cast truncates. For example, 0.8 times a maximum of 9000 gives 7200. A
                    // stored width of "0" gives 0, which later leaves columnWidth at 0 and takes
                    // the margin branch instead of the grid.
                    var newWidth = (int) (width * DEFAULT_MAX_PAGE_WIDTH_IN_DXA);

                    var tableWidth = new TableWidth { Width = newWidth.ToString (CultureInfo.InvariantCulture), Type = TableWidthUnitValues.Dxa };     // Since the width is calculated manually on the basis of the DXAs
                    tableProperties.Append (tableWidth);

                    columnsHeadersCount = 0;
                    if (tableData != null && tableData.ColumnsHeaders != null && tableData.ColumnsHeaders.Count > 0)
                    {
                        columnsHeadersCount = tableData.ColumnsHeaders.Count;
                    }

                    if (columnsHeadersCount != 0)
                    {
                        // Integer division drops any remainder. For example, 7200 over 4 headers
                        // gives 1800 each, and 7201 also gives 1800. The fixed layout keeps Word
                        // from resizing columns to their content.
                        columnWidth = newWidth / columnsHeadersCount;
                        tableProperties.TableLayout = new TableLayout { Type = TableLayoutValues.Fixed };
                    }
                }
                else
                {
                    // An auto-typed width with value 0 lets Word size the table from its content.
                    var tableWidth = new TableWidth { Width = "0", Type = TableWidthUnitValues.Auto };
                    tableProperties.Append (tableWidth);
                }
            }

            // The default right cell margin is added only when no per-column width was computed.
            // That covers full width, auto width, no headers, or a computed width of zero.
            if (columnWidth == 0)
            {
                // The value is in twentieths of a point, so 150 is 7.5 points.
                var tableDefaultMargin = new TableCellMarginDefault { TableCellRightMargin = new TableCellRightMargin { Width = (Int16Value) 150 } };
                tableProperties.Append (tableDefaultMargin);
            }
            // Table properties must come before the grid and rows in the OOXML element order, so
            // they are attached before anything else.
            table.AppendChild (tableProperties);

            // A grid is written only when both a column count and a column width exist. Otherwise
            // the table has no explicit grid, and Word derives one from the cells.
            if (columnsHeadersCount != 0 && columnWidth != 0)
            {
                CreateTableGrid (columnsHeadersCount, columnWidth, table);
            }

            // The header goes first so that it is the table's first row. The body rows follow it.
            CreateChartTableLayoutHeader (tableData, wordElement, table, columnWidth);
            CreateChartTableLayoutRows (tableData, wordElement, table, columnWidth);

            return new List<OpenXmlElement> { table };
        }

        /// <summary>
        /// Appends one header row with a cell per column header. It does nothing when there are no
        /// headers, but the style and colour lookups still run first.
        /// </summary>
        private static void CreateChartTableLayoutHeader (WordTableData tableData, WordElementBase wordElement, Table table, int columnWidth = 0)
        {
            var headerTextStyle = string.Empty;
            var headerBackgroundColor = string.Empty;

            // A null or empty result from either lookup means no paragraph style and no shading
            // below.
            wordElement.TryGetPropertyValue (WordElementPropertyType.HeaderTextStyle, out headerTextStyle);
            wordElement.TryGetPropertyValue (WordElementPropertyType.HeaderBackgroundColor, out headerBackgroundColor);

            if (tableData.ColumnsHeaders == null || tableData.ColumnsHeaders.Count == 0)
            {
                return;
            }

            var tableRow = new TableRow ();
            // TableHeader marks the row as a header row that Word repeats at the top of each page
            // the table spans.
            tableRow.Append (new TableRowProperties (new TableHeader ()));
            foreach (var item in tableData.ColumnsHeaders)
            {
                var tableCell = new TableCell ();

                var tableCellParagraph = new Paragraph (new Run (new Text (item)));

                if (!string.IsNullOrEmpty (headerTextStyle))
                {
                    tableCellParagraph.ParagraphProperties = new ParagraphProperties { ParagraphStyleId = new ParagraphStyleId { Val = headerTextStyle } };
                }

                tableCell.Append (tableCellParagraph);

                // The default is an auto-width cell. When a column width is given, the next step
                // replaces the whole properties object, and shading is appended afterwards so the
                // replacement doesn't drop it.
                var tableCellProperties = new TableCellProperties (new TableCellWidth { Type = TableWidthUnitValues.Auto });

                if (columnWidth != 0)
                {
                    tableCellProperties = new TableCellProperties (new TableCellWidth { Width = columnWidth.ToString (CultureInfo.InvariantCulture), Type = TableWidthUnitValues.Dxa });     // Since the width is calculated manually, on the basis of the DXAs
                }

                if (!string.IsNullOrEmpty (headerBackgroundColor))
                {
                    tableCellProperties.Append (new Shading { Val = ShadingPatternValues.Clear, Color = headerBackgroundColor, Fill = headerBackgroundColor });
                }

                // Cell properties must precede the paragraph inside a cell, so they are prepended
                // after the paragraph was already appended.
                tableCell.PrependChild (tableCellProperties);

                tableRow.Append (tableCell);
            }

            table.Append (tableRow);
        }

        /// <summary>
        /// Appends one table row per data row, with one cell per item. A row's cell count follows
        /// its own item count and is not matched against the header count.
        /// </summary>
        private static void CreateChartTableLayoutRows (WordTableData tableData, WordElementBase wordElement, Table table, int columnWidth = 0)
        {
            var bodyTextStyle = string.Empty;
            var bodyBackgroundColor = string.Empty;

            // As with the header, a missing or empty style or colour leaves cells unstyled and
            // unshaded.
            wordElement.TryGetPropertyValue (WordElementPropertyType.BodyTextStyle, out bodyTextStyle);
            wordElement.TryGetPropertyValue (WordElementPropertyType.BodyBackgroundColor, out bodyBackgroundColor);

            foreach (var dataRow in tableData.DataRows)
            {
                var tableRow = new TableRow ();
                foreach (var item in dataRow)
                {
                    var tableCell = new TableCell ();

                    var tableCellParagraph = new Paragraph (new Run (new Text (item)));

                    if (!string.IsNullOrEmpty (bodyTextStyle))
                    {
                        tableCellParagraph.ParagraphProperties = new ParagraphProperties { ParagraphStyleId = new ParagraphStyleId { Val = bodyTextStyle } };
                    }

                    tableCell.Append (tableCellParagraph);

                    var tableCellProperties = new TableCellProperties (new TableCellWidth { Type = TableWidthUnitValues.Auto });

                    if (columnWidth != 0)
                    {
                        tableCellProperties = new TableCellProperties (new TableCellWidth { Width = columnWidth.ToString (CultureInfo.InvariantCulture), Type = TableWidthUnitValues.Dxa });     // Since the width is calculated manually, on the basis of the DXAs
                    }

                    if (!string.IsNullOrEmpty (bodyBackgroundColor))
                    {
                        tableCellProperties.Append (new Shading { Val = ShadingPatternValues.Clear, Color = bodyBackgroundColor, Fill = bodyBackgroundColor });
                    }

                    // Prepended for the same element-order reason as in the header cells.
                    tableCell.PrependChild (tableCellProperties);

                    tableRow.Append (tableCell);
                }

                table.Append (tableRow);
            }
        }

        /// <summary>
        /// Each of the three border groups defaults to shown when its property is absent or is not
        /// a valid boolean. bool.TryParse ignores case, so "False" hides a group, while "no" leaves
        /// it shown.
        /// </summary>
        private static TableBorders CreateChartTableLayoutBorder (WordElementBase wordElement)
        {
            var showOutsideBorderString = string.Empty;
            wordElement.TryGetPropertyValue (WordElementPropertyType.ShowOutsideBorder, out showOutsideBorderString);

            // A failed parse sets the out value to false, so it has to be set back to true here to
            // give the shown-by-default behaviour.
            if (!bool.TryParse (showOutsideBorderString, out var showOutsideBorder))
            {
                showOutsideBorder = true;
            }

            var showInsideHorizontalBorderString = string.Empty;
            wordElement.TryGetPropertyValue (WordElementPropertyType.ShowInsideHorizontalBorder, out showInsideHorizontalBorderString);

            if (!bool.TryParse (showInsideHorizontalBorderString, out var showInsideHorizontalBorder))
            {
                showInsideHorizontalBorder = true;
            }

            var showInsideVerticalBorderString = string.Empty;
            wordElement.TryGetPropertyValue (WordElementPropertyType.ShowInsideVerticalBorder, out showInsideVerticalBorderString);

            if (!bool.TryParse (showInsideVerticalBorderString, out var showInsideVerticalBorder))
            {
                showInsideVerticalBorder = true;
            }

            var tableBorders = new TableBorders ();
            if (showOutsideBorder)
            {
                // Border size is in eighths of a point, so 1 is the thinnest single line. All four
                // outer edges are toggled together by one setting.
                tableBorders.Append (new TopBorder
                {
                    Val = new EnumValue<BorderValues> (BorderValues.Single),
                    Size = 1U
                },
                new BottomBorder
                {
                    Val = new EnumValue<BorderValues> (BorderValues.Single),
                    Size = 1U
                },
                new LeftBorder
                {
                    Val = new EnumValue<BorderValues> (BorderValues.Single),
                    Size = 1U
                },
                new RightBorder
                {
                    Val = new EnumValue<BorderValues> (BorderValues.Single),
                    Size = 1U
                });
            }

            if (showInsideHorizontalBorder)
            {
                tableBorders.Append (new InsideHorizontalBorder
                {
                    Val = new EnumValue<BorderValues> (BorderValues.Single),
                    Size = 1U
                });
            }

            if (showInsideVerticalBorder)
            {
                tableBorders.Append (new InsideVerticalBorder
                {
                    Val = new EnumValue<BorderValues> (BorderValues.Single),
                    Size = 1U
                });
            }

            return tableBorders;
        }


        // Let's create RAW data here based on the Chart DataSource type received
        // So, we'll have one or multiple Data-Tables
        private List<WordTableData> ChartExportDataForParametersChartDataSourceList (IChartLayoutProvider chartLayoutProvider)
        {
            // Each entry becomes a separate Word table holding at most MAX_PARAMS_PER_ROW
            // parameters.
            var retValue = new List<WordTableData> ();

            // The two lists are filled in parallel, with one name per parameter, so both have the
            // same length and matching indexes.
            GetParametersAndComponentsNames (chartLayoutProvider, out var componentsNames, out var parameters);

            // chunk the Params into chunks of the MAX_PARAMS_PER_ROW size, for the Word output purpose
            var chunkedComponentsNames = componentsNames.ChunkBy (MAX_PARAMS_PER_ROW); // Get the Components Names in a similar way
            // Chunking both equal-length lists by the same size keeps the chunk counts and chunk
            // contents aligned. That alignment lets index i select the matching names below.
            var chunkedParameters = parameters.ChunkBy (MAX_PARAMS_PER_ROW);

            // No parameters means no chunks, so an empty list is returned.
            for (var i = 0; i < chunkedParameters.Count; i++)
            {
                // Generate the ChartExportData, to dump in data in Word
                var data = CreateChartExportDataForParametersChartDataSource (chartLayoutProvider, chunkedComponentsNames[i], chunkedParameters[i]);
                retValue.Add (data);
            }

            return retValue;
        }

        /// <summary>
        /// Flattens the chart's components into two lists. There is one entry per parameter, and
        /// the owning component's name is repeated for each of that component's parameters.
        /// </summary>
        private void GetParametersAndComponentsNames (IChartLayoutProvider chartLayoutProvider, out List<string> componentsNames, out List<MeasurementParameterDataSource> parameters)
        {
            // prep the Components Name & Parameters
            componentsNames = new List<string> ();
            parameters = new List<MeasurementParameterDataSource> ();

            // get the Chart DataSource keys, and go over them
            var chartDataSource = chartLayoutProvider.ChartDataSource as MeasurementParametersChartDataSource;
            // The data source is expected to be a MeasurementParametersChartDataSource, because
            // its component and parameter lookups are used directly.
            foreach (var componentId in chartDataSource.GetAllComponentsIDs ())
            {
                // get the Component Name, if component is still is active
                if (!chartDataSource.TryGetComponentName (componentId, out var componentName))
                {
                    // A component whose name can't be found still contributes its parameters,
                    // labelled with the translated "not available" text.
                    componentName = TranslationManager.Instance.TranslateOrSetDefault ("Common_Msg_NotAvailable", "N/A");
                }

                // get the parameter container, with all the parameters for the component
                if (chartDataSource.TryGetParameterContainer (componentId, out var parameterContainer))
                {
                    // populate the Components Name, and Parameters in parallel
                    foreach (var parameter in parameterContainer.GetParameterDataSourceList ())
                    {
                        // The name is added once per parameter, not once per component, which
                        // keeps both lists index-aligned. Components without a parameter container
                        // add nothing to either list.
                        componentsNames.Add (componentName);
                        parameters.Add (parameter);
                    }
                }
            }
        }
    }
}

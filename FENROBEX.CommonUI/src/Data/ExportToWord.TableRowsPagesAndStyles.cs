/*
 * Turns a table description and a style template into Open XML WordprocessingML pieces: table rows
 * and cells, table borders, page-size section breaks and a Styles part. CreateTableRows reads the
 * table's body style and background once. It then emits one TableRow per Row child and one
 * TableCell per child of that row. GetStyles builds one Style per template entry through
 * CreateStyle. CreateStyle maps heading names to built-in ids and passes each non-empty style
 * property to an Add* helper, which creates the paragraph or run property holder on first use and
 * appends a single child. GetAdjustedStyleID applies the same name-to-id mapping, so a paragraph
 * can reference a style by the id CreateStyle gave it.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Linq;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        /// <summary>
        /// Appends rows to the given Table from the Row children of tableWordElement; other child
        /// types are skipped. columnWidth is in twentieths of a point (Dxa), and each cell's width
        /// is that value times its column span.
        /// </summary>
        private static void CreateTableRows(ContainerElement tableWordElement, WordElementBase tableSettings, int columnWidth, Table table)
        {
            string styleName = string.Empty;
            string backgroundColor = string.Empty;
            // Table-wide defaults for body cells: a cell can replace the style with its own, but
            // the background colour always comes from the table.
            tableSettings.TryGetPropertyValue(WordElementPropertyType.BodyTextStyle, out styleName);
            tableSettings.TryGetPropertyValue(WordElementPropertyType.BodyBackgroundColor, out backgroundColor);

            foreach (var container in tableWordElement.GetAllElements())
            {
                if (container.ElementType == WordElementType.Row)
                {
                    var cells = (container as ContainerElement).GetAllElements();
                    var tableRow = new TableRow();
                    foreach (var cell in cells)
                    {
                        var styleNameCell = styleName;

                        string content = string.Empty;
                        cell.TryGetPropertyValue(WordElementPropertyType.Content, out content);
                        var dataCell = new TableCell();

                        // The out argument overwrites styleNameCell even when the lookup fails, so
                        // the table's body style is restored as the fallback.
                        if (!cell.TryGetPropertyValue(WordElementPropertyType.Style, out styleNameCell))
                        {
                            styleNameCell = styleName;
                        }

                        // Each cell holds exactly one paragraph with one run, whatever the
                        // content.
                        Paragraph tableCellParagraph = new Paragraph(new Run(new Text(content)));
                        if (!string.IsNullOrEmpty(styleNameCell))
                        {
                            tableCellParagraph.ParagraphProperties = new ParagraphProperties() { ParagraphStyleId = new ParagraphStyleId() { Val = styleNameCell } };
                        }

                        dataCell.Append(tableCellParagraph);


                        // A missing or non-numeric ColSpan leaves span at 1. For example, ColSpan
                        // "3" with columnWidth 2000 gives a width of "6000" and a GridSpan of 3.
                        string colSpan = string.Empty;
                        int span = 1;
                        if (cell.TryGetPropertyValue(WordElementPropertyType.ColSpan, out colSpan))
                        {
                            if (!int.TryParse(colSpan, out span))
                            {
                                span = 1;
                            }
                        }

                        // Invariant culture keeps the width a plain digit string whatever the
                        // machine's locale.
                        var tblCellProperties = new TableCellProperties(new TableCellWidth() { Width = (span * columnWidth).ToString(CultureInfo.InvariantCulture), Type = TableWidthUnitValues.Dxa });
                        // A cell that covers one column needs no GridSpan element.
                        if (span != 1)
                        {
                            tblCellProperties.Append(new GridSpan() { Val = span });
                        }

                        // Clear pattern with fill and colour both set to the same value paints the
                        // cell a solid background.
                        if (!string.IsNullOrEmpty(backgroundColor))
                        {
                            tblCellProperties.Append(new Shading() { Val = ShadingPatternValues.Clear, Color = backgroundColor, Fill = backgroundColor });
                        }

                        // The schema requires the cell properties to be the cell's first child,
                        // and the paragraph was appended earlier, so they are prepended instead of
                        // appended.
                        dataCell.PrependChild(tblCellProperties);

                        tableRow.Append(dataCell);
                    }


                    // Rows keep their source order; a Row with no children still yields an empty
                    // TableRow.
                    table.Append(tableRow);
                }
            }
        }

        /// <summary>
        /// Builds the table border set from three flags. Each flag is on unless its property parses
        /// as a bool ("true"/"false" in any case) with the value false. So "False" hides that
        /// border, but "no" or a missing value shows it. Every border drawn is single-line, size 1
        /// (eighths of a point). When all three flags are off, the result is an empty TableBorders.
        /// </summary>
        private static TableBorders CreateTableBorder(WordElementBase wordElement)
        {
            string showOutsideBorder = string.Empty;
            wordElement.TryGetPropertyValue(WordElementPropertyType.ShowOutsideBorder, out showOutsideBorder);
            bool outsideBorder = false;
            if (!bool.TryParse(showOutsideBorder, out outsideBorder))
            {
                outsideBorder = true;
            }

            string showInsideHorBorder = string.Empty;
            wordElement.TryGetPropertyValue(WordElementPropertyType.ShowInsideHorizontalBorder, out showInsideHorBorder);
            bool insideHorBorder = false;
            if (!bool.TryParse(showInsideHorBorder, out insideHorBorder))
            {
                insideHorBorder = true;
            }

            string showInsideVerBorder = string.Empty;
            wordElement.TryGetPropertyValue(WordElementPropertyType.ShowInsideVerticalBorder, out showInsideVerBorder);
            bool insideVerBorder = false;
            if (!bool.TryParse(showInsideVerBorder, out insideVerBorder))
            {
                insideVerBorder = true;
            }

            TableBorders tableBorders = new TableBorders();

            if (outsideBorder)
            {
                tableBorders.Append(new TopBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 1 },
                                    new BottomBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 1 },
                                    new LeftBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 1 },
                                    new RightBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 1 });
            }

            if (insideHorBorder)
            {
                tableBorders.Append(new InsideHorizontalBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 1 });
            }

            if (insideVerBorder)
            {
                tableBorders.Append(new InsideVerticalBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 1 });
            }

            return tableBorders;
        }

        /// <summary>
        /// In WordprocessingML, a paragraph whose properties carry SectionProperties closes a
        /// section, so the content before it takes this page size and orientation.
        /// </summary>
        private static Paragraph PortraitPage()
        {
            return new Paragraph(new ParagraphProperties(new SectionProperties(
            new PageSize()
            {
                Width = (UInt32Value)12240U,
                Height = (UInt32Value)16838U,
                Orient = PageOrientationValues.Portrait
            })));
        }

        /// <summary>
        /// Same dimensions as PortraitPage with width and height swapped, so the two section types
        /// stay consistent.
        /// </summary>
        private static Paragraph LandScapePage()
        {
            return new Paragraph(new ParagraphProperties(new SectionProperties(
            new PageSize()
            {
                Width = (UInt32Value)16838U,
                Height = (UInt32Value)12240U,
                Orient = PageOrientationValues.Landscape
            })));
        }

        /// <summary>
        /// Only the map's values are used. Styles are appended in the map's enumeration order, one
        /// per entry.
        /// </summary>
        private DocumentFormat.OpenXml.Wordprocessing.Styles GetStyles(WordTemplate wordTemplate)
        {
            Styles styles = new Styles();
            foreach (var style in wordTemplate.StylesMap)
            {
                var createdStyle = CreateStyle(style.Value);
                styles.Append(createdStyle);
            }

            return styles;
        }


        private Style CreateStyle(WordStyle wordStyle)
        {
            // Type is left unset here and is only assigned for heading names below.
            var style = new Style()
            {
                StyleName = new StyleName() { Val = wordStyle.Name },
                PrimaryStyle = new PrimaryStyle()
            };

            var adjStyleID = wordStyle.Name;
            // Heading names get the built-in style id and the paragraph type, so Word treats them
            // as its own headings; for example, "heading 2" becomes "Heading2". Other styles use
            // their name as StyleId and get no Type.
            if (CheckIfStyleBelongsToStandardHeadingStyles(wordStyle.Name, ref adjStyleID))
            {
                style.Type = StyleValues.Paragraph;
            }
            style.StyleId = adjStyleID;

            //core style properties
            foreach (var currentStyleProperty in wordStyle.GetStyleProperties())
            {
                string currentStylePropertyValue;
                wordStyle.TryGetPropertyValue(currentStyleProperty, out currentStylePropertyValue);
                if (!string.IsNullOrEmpty(currentStylePropertyValue))
                {
                    switch (currentStyleProperty)
                    {
                        case WordStylePropertyType.FontSize: AddFontSize(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.FontFamily: AddFontFamily(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.FontStyle: AddFontStyle(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.Foreground: AddForeground(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.FontWeight: AddFontWeight(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.Underline: AddUnderline(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.Alignment: AddAlignment(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.RightToLeftText: AddRightToLeftText(style, currentStylePropertyValue); break;
                        case WordStylePropertyType.Border: AddBorder(style, currentStylePropertyValue); break;
                        default:
                            break;
                    }
                }
            }

            return style;
        }



        /// <summary>
        /// Gives the id CreateStyle assigns to a style name: "heading 3" becomes "Heading3", while
        /// "Body" stays "Body".
        /// </summary>
        private string GetAdjustedStyleID(string styleName)
        {
            var adjStyleID = styleName;

            CheckIfStyleBelongsToStandardHeadingStyles(styleName, ref adjStyleID);

            return adjStyleID;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "Heading 1" is not recognised. Only levels 1
        /// to 5 are mapped. When there is no match, styleID is left untouched and false is
        /// returned.
        /// </summary>
        private bool CheckIfStyleBelongsToStandardHeadingStyles(string styleName, ref string styleID)
        {
            var isHeadingStyle = false;

            if (styleName.Equals("heading 1"))
            {
                styleID = "Heading1";
                isHeadingStyle = true;
            }
            else if (styleName.Equals("heading 2"))
            {
                styleID = "Heading2";
                isHeadingStyle = true;
            }
            else if (styleName.Equals("heading 3"))
            {
                styleID = "Heading3";
                isHeadingStyle = true;
            }
            else if (styleName.Equals("heading 4"))
            {
                styleID = "Heading4";
                isHeadingStyle = true;
            }
            else if (styleName.Equals("heading 5"))
            {
                styleID = "Heading5";
                isHeadingStyle = true;
            }

            return isHeadingStyle;
        }

        /// <summary>
        /// Matching is case-insensitive. Any value other than "right" or "left", including
        /// "justify" or an unknown word, centres the paragraph.
        /// </summary>
        private void AddAlignment(Style style, string propertyValue)
        {
            if (style.StyleParagraphProperties == null)
            {
                style.StyleParagraphProperties = new StyleParagraphProperties();
            }


            Justification justification;

            // Because "center" falls through to default, one branch serves both the explicit value
            // and the fallback.
            switch (propertyValue.ToLower())
            {
                case "right":
                    justification = new Justification() { Val = JustificationValues.Right };
                    break;
                case "left":
                    justification = new Justification() { Val = JustificationValues.Left };
                    break;
                case "center":
                default:
                    justification = new Justification() { Val = JustificationValues.Center };
                    break;
            }

            style.StyleParagraphProperties.Append(justification);
        }

        /// <summary>
        /// Only a value that parses as true adds BiDi. False or unparsable values add nothing and
        /// do not create paragraph properties.
        /// </summary>
        private void AddRightToLeftText(Style style, string propertyValue)
        {
            var res = false;

            if (Boolean.TryParse(propertyValue.ToLower(), out res))
            {
                if (res)
                {
                    if (style.StyleParagraphProperties == null)
                    {
                        style.StyleParagraphProperties = new StyleParagraphProperties();
                    }

                    style.StyleParagraphProperties.Append(new BiDi());
                }
            }
        }

        private void AddFontFamily(Style style, string propertyValue)
        {
            if (style.StyleRunProperties == null)
            {
                style.StyleRunProperties = new StyleRunProperties();
            }

            // Only the Ascii font slot is set, so text in other scripts keeps the font from
            // elsewhere in the document.
            style.StyleRunProperties.Append(new RunFonts() { Ascii = propertyValue });
        }

        /// <summary>
        /// Run properties are created before the value is checked, so a weight other than BOLD_STR
        /// still leaves an empty StyleRunProperties on the style.
        /// </summary>
        private void AddFontWeight(Style style, string propertyValue)
        {
            if (style.StyleRunProperties == null)
            {
                style.StyleRunProperties = new StyleRunProperties();
            }


            // BOLD_STR is compared case-insensitively, so any casing of that constant turns on
            // bold.
            if (propertyValue.ToLower() == BOLD_STR.ToLower())
            {
                style.StyleRunProperties.Append(new Bold());
            }
        }

        private void AddFontStyle(Style style, string propertyValue)
        {
            if (style.StyleRunProperties == null)
            {
                style.StyleRunProperties = new StyleRunProperties();
            }

            // Any value other than ITALIC_STR, compared case-insensitively, adds nothing.
            if (propertyValue.ToLower() == ITALIC_STR.ToLower())
            {
                style.StyleRunProperties.Append(new Italic());
            }
        }

        private void AddForeground(Style style, string propertyValue)
        {
            if (style.StyleRunProperties == null)
            {
                style.StyleRunProperties = new StyleRunProperties();
            }

            // The colour string is written verbatim, with no validation or reformatting.
            style.StyleRunProperties.Append(new Color() { Val = propertyValue });
        }

        private void AddFontSize(Style style, string propertyValue)
        {
            if (style.StyleRunProperties == null)
            {
                style.StyleRunProperties = new StyleRunProperties();
            }

            // Word stores font sizes in half-points, so a parsed size is doubled: "11" becomes 22
            // and "10.5" becomes 21. An unparsable value uses DEFAULT_FONT_SIZE as it stands,
            // without doubling.
            var fontSize = DEFAULT_FONT_SIZE;
            float parsedFontSize;
            // Invariant culture with NumberStyles.Any reads "10.5" the same on every machine.
            if (float.TryParse(propertyValue, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out parsedFontSize))
            {
                fontSize = parsedFontSize * 2;
            }

            style.StyleRunProperties.Append(new FontSize() { Val = (fontSize).ToString() });
        }

        private void AddUnderline(Style style, string propertyValue)
        {
            if (style.StyleRunProperties == null)
            {
                style.StyleRunProperties = new StyleRunProperties();
            }

            // Enum.TryParse here is case-sensitive against member names, so "Double" gives a
            // double underline. "double" or an unknown name falls back to Single, which means any
            // non-empty value produces some underline.
            var underlineValue = UnderlineValues.Single;
            if (!Enum.TryParse<UnderlineValues>(propertyValue, out underlineValue))
            {
                underlineValue = UnderlineValues.Single;
            }

            style.StyleRunProperties.Append(new Underline { Val = underlineValue });
        }
    }
}

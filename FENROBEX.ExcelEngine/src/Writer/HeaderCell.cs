/*
 * Builds a text cell whose look comes from styles added to the given Stylesheet. Each constructor
 * call appends a new font, a new fill and a new cell format that references both, then points the
 * cell at that format. Every header cell therefore adds three stylesheet entries, even when its
 * formatting matches an earlier cell. The stylesheet's Fonts, Fills and CellFormats collections
 * must already exist, each with a Count equal to its number of entries, because new indexes are
 * taken from those counts.
 */
using System;
using DocumentFormat.OpenXml;
using DI = DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Drawing;
using Color = System.Drawing.Color;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;

namespace FENROBEX.ExcelEngine.Writer
{
    public class HeaderCell : TextCell
    {
        /// <summary>
        /// The base constructor sets the reference and the inline text. Here the font is always
        /// black and has no font name.
        /// </summary>
        public HeaderCell( string header, 
                           string text, 
                           int index, 
                           Stylesheet styles,
                           Color fillColour,
                           double? fontSize,
                           bool isBold)
            : base(header, text, index)
        {
            var fontIdx = CreateFont(styles, "", fontSize, isBold, Color.Black);
            var fillIdx = CreateFill(styles, fillColour);
            // Number format 0 is the built-in General format in SpreadsheetML.
            var cellFormatIdx = CreateCellFormat(styles, fontIdx, fillIdx, 0u);
            this.StyleIndex = cellFormatIdx;            
        }

        /// <summary>
        /// Returns Count before it is incremented, which is the index of the appended entry. For
        /// example, with 3 existing formats the new one gets index 3 and Count becomes 4. The null
        /// checks allow any part to be left at its default.
        /// </summary>
        private static UInt32Value CreateCellFormat(Stylesheet styleSheet, UInt32Value fontIndex, UInt32Value fillIndex, UInt32Value numberFormatId)
        {
            var cellFormat = new CellFormat();
            if (fontIndex != null)
            {
                cellFormat.FontId = fontIndex;
            }

            if (fillIndex != null)
            {
                cellFormat.FillId = fillIndex;
            }

            // HeaderCell always passes 0u, so this branch always runs for header cells.
            if (numberFormatId != null)
            {
                cellFormat.NumberFormatId = numberFormatId;
                cellFormat.ApplyNumberFormat = BooleanValue.FromBoolean(true);
            }

            styleSheet.CellFormats.Append(cellFormat);
            UInt32Value result = styleSheet.CellFormats.Count;
            styleSheet.CellFormats.Count++;
            return result;
        }


        private static UInt32Value CreateFill(Stylesheet styleSheet, System.Drawing.Color fillColor)
        {
            UInt32Value result;
            {
                // Rebuilding the colour with FromArgb gives an unnamed colour, so
                // ColorTranslator.ToHtml returns hex such as "#FF0000" instead of a name. Removing
                // '#' leaves "FF0000". The alpha byte is not included in the result.
                var fill = new Fill(
                new PatternFill(
                    new ForegroundColor { Rgb = new HexBinaryValue() { Value = ColorTranslator.ToHtml(Color.FromArgb(fillColor.A, fillColor.R, fillColor.G, fillColor.B)).Replace("#", "") } }
                )
                {
                    // A fill equal to Color.White gets no pattern. Any other colour is drawn as a
                    // LightDown hatch in that colour.
                    PatternType = fillColor == Color.White ? PatternValues.None : PatternValues.LightDown   
                }
                );
                styleSheet.Fills.Append(fill);
                result = styleSheet.Fills.Count;
                styleSheet.Fills.Count++;
            }
            return result;
        }

        private static UInt32Value CreateFont(Stylesheet styleSheet, string fontName, double? fontSize, bool isBold, System.Drawing.Color foreColor)
        {
            var font = new Font();
            DocumentFormat.OpenXml.Spreadsheet.Color color = null;

            // An empty name adds no FontName element, which is what the HeaderCell constructor's
            // "" produces.
            if (!String.IsNullOrEmpty(fontName))
            {
                DocumentFormat.OpenXml.Spreadsheet.FontName fontNameLocal = new DocumentFormat.OpenXml.Spreadsheet.FontName() { Val = fontName };
                font.Append(fontNameLocal);
            }
            // Both tests check the same thing. A null size adds no FontSize element.
            if (fontSize != null && fontSize.HasValue)
            {
                FontSize fontSizeLocal = new FontSize() { Val = fontSize.Value };
                font.Append(fontSizeLocal);
            }
            if (isBold)
            {
                Bold bold = new Bold();
                font.Append(bold);
            }


            // The colour goes through the same FromArgb and ToHtml conversion as fills, so it
            // yields a six-digit hex value without '#'.
            color = new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = new HexBinaryValue() { Value = ColorTranslator.ToHtml(Color.FromArgb(foreColor.A, foreColor.R, foreColor.G, foreColor.B)).Replace("#", "") } };

            font.Append(color);

            styleSheet.Fonts.Append(font);
            UInt32Value result = styleSheet.Fonts.Count;
            styleSheet.Fonts.Count++;
            return result;
        }
    }
}

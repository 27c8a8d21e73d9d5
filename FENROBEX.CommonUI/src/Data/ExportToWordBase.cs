/*
 * Holds the Word exporter's layout constants and builds OpenXML styling pieces. AddBorder reads a
 * free-text border setting and attaches matching single-line paragraph borders to a Style.
 * GenerateTableStyleProperties builds a first-row table style override. Neither method touches a
 * document part, so the caller must place the results into a document's style definitions.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        private readonly int DEFAULT_INDENTATION = 720;
        private uint HEADER_MARGIN = 720U;
        private uint FOOTER_MARGIN = 720U;

        private static readonly string BOLD_STR = "Bold";
        private static readonly string ITALIC_STR = "Italic";
        private static readonly float DEFAULT_FONT_SIZE = 24f;
        private static readonly long DEFAULT_MAX_PAGE_WIDTH_IN_EMU = 6048248L;
        /// <summary>
        /// DXA is twentieths of a point (1440 per inch), so 8522 is about 5.9 inches. EMU has
        /// 914400 per inch, so 6048248 is about 6.6 inches.
        /// </summary>
        private static readonly long DEFAULT_MAX_PAGE_WIDTH_IN_DXA = 8522L;
        private static readonly int MAX_PARAMS_PER_ROW = 2;
        /// <summary>
        /// Because this is static readonly, the translation lookup runs only once, when the type's
        /// static fields initialize. A language change made after that is not picked up by this
        /// caption.
        /// </summary>
        private static readonly string NOMINAL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");
        private static readonly float DEFAULT_DPI_RATIO = 3.125f;

        /// <summary>
        /// Matching is a case-insensitive substring search on propertyValue. Any value containing
        /// "all" adds all four sides and returns at once. Otherwise top, bottom, left and right are
        /// each tested separately, so "Top, Left" yields a top and a left border. A null
        /// propertyValue throws at ToLower. Each call appends a new ParagraphBorders element rather
        /// than merging with one already on the style.
        /// </summary>
        private void AddBorder(Style style, string propertyValue)
        {
            // These properties are created even when no side ends up matching, so the style can be
            // left holding empty paragraph properties.
            if (style.StyleParagraphProperties is null)
            {
                style.StyleParagraphProperties = new StyleParagraphProperties();
            }
            string check = propertyValue.ToLower();
            if (check.Contains(WordBorderType.All.ToString().ToLower()))
            {
                ParagraphBorders paragraphBorders = new ParagraphBorders();
                TopBorder topBorder = new TopBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                LeftBorder leftBorder = new LeftBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                BottomBorder bottomBorder = new BottomBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                RightBorder rightBorder = new RightBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                paragraphBorders.Append(topBorder);
                paragraphBorders.Append(leftBorder);
                paragraphBorders.Append(bottomBorder);
                paragraphBorders.Append(rightBorder);
                style.StyleParagraphProperties.Append(paragraphBorders);
                return;
            }

            ParagraphBorders tempParagraphBorders = new ParagraphBorders();

            check = propertyValue.ToLower();
            if (check.Contains(WordBorderType.Top.ToString().ToLower()))
            {
                TopBorder topBorder = new TopBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                tempParagraphBorders.Append(topBorder);
            }
            check = propertyValue.ToLower();
            if (check.Contains(WordBorderType.Bottom.ToString().ToLower()))
            {
                BottomBorder bottomBorder = new BottomBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                tempParagraphBorders.Append(bottomBorder);
            }
            check = propertyValue.ToLower();
            if (check.Contains(WordBorderType.Left.ToString().ToLower()))
            {
                LeftBorder leftBorder = new LeftBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                tempParagraphBorders.Append(leftBorder);
            }
            check = propertyValue.ToLower();
            if (check.Contains(WordBorderType.Right.ToString().ToLower()))
            {
                RightBorder rightBorder = new RightBorder()
                {
                    Val = BorderValues.Single,
                    Color = "auto",
                };
                tempParagraphBorders.Append(rightBorder);
            }
            // Keeps an empty borders element off the style when no side name matched.
            if (tempParagraphBorders.HasChildren)
            {
                style.StyleParagraphProperties.Append(tempParagraphBorders);
            }

        }
        /// <summary>
        /// Builds an unattached first-row override with zero spacing before and after, a line value
        /// of 240 under the Auto rule (240ths of a line, so single spacing), bold italic white text
        /// and a red cell fill. Children are appended in the schema's sequence: paragraph, run,
        /// table, then cell properties. Reordering them can produce an invalid document.
        /// </summary>
        public TableStyleProperties GenerateTableStyleProperties()
        {
            TableStyleProperties tableStyleProperties = new TableStyleProperties()
            {
                Type = TableStyleOverrideValues.FirstRow
            };

            StyleParagraphProperties styleParagraphProperties = new StyleParagraphProperties();
            SpacingBetweenLines spacingBetweenLines = new SpacingBetweenLines()
            {
                Before = "0",
                After = "0",
                Line = "240",
                LineRule = LineSpacingRuleValues.Auto
            };
            styleParagraphProperties.Append(spacingBetweenLines);

            RunPropertiesBaseStyle runPropertiesBaseStyle = new RunPropertiesBaseStyle();
            Bold bold = new Bold();
            Italic italic = new Italic();
            Color color = new Color() { Val = "White" };
            runPropertiesBaseStyle.Append(bold);
            runPropertiesBaseStyle.Append(italic);
            runPropertiesBaseStyle.Append(color);

            TableStyleConditionalFormattingTableProperties tableStyleConditionalFormattingTableProperties = new TableStyleConditionalFormattingTableProperties();
            TableStyleConditionalFormattingTableCellProperties tableStyleConditionalFormattingTableCellProperties = new TableStyleConditionalFormattingTableCellProperties();
            // Under the Clear pattern the Fill colour shows solid, and the pattern Color has no
            // visible effect.
            Shading shading = new Shading()
            {
                Val = ShadingPatternValues.Clear,
                Color = "White",
                Fill = "Red"
            };
            tableStyleConditionalFormattingTableCellProperties.Append(shading);


            tableStyleProperties.Append(styleParagraphProperties);

            tableStyleProperties.Append(runPropertiesBaseStyle);

            tableStyleProperties.Append(tableStyleConditionalFormattingTableProperties);

            tableStyleProperties.Append(tableStyleConditionalFormattingTableCellProperties);

            return tableStyleProperties;
        }
    }
}

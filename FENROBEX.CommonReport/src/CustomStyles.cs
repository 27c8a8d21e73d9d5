/*
 * Builds the shared DevExpress report styles once, at type initialization, and keeps them in a
 * dictionary keyed by style type for report code to look up. The font family is read from
 * BaseReportTask when the static constructor runs, so it must be chosen before the first access to
 * ControlStyleContainer or SeriesColorArray; a later change is not applied. Each factory method
 * creates a new XRControlStyle with its own name, colours, borders, alignment or font, and the
 * static constructor adds one entry per style type.
 */
using DevExpress.XtraReports.UI;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace FENROBEX.CommonReport
{
    public static class CustomStyles
    {
        /// <summary>
        /// A const is inlined at compile time, so reading it does not run the static constructor.
        /// </summary>
        public const int HARMONIC_FONT_SIZE = 8;

        /// <summary>
        /// Set only in the static constructor and used by every style that sets a font.
        /// </summary>
        private static string _fontFamily;
        /// <summary>
        /// Filled once with one style per registered type; report code reads styles from here and
        /// shares the same instances.
        /// </summary>
        public static Dictionary<StyleTypeEnum, XRControlStyle> ControlStyleContainer { get; private set; }
        /// <summary>
        /// A public mutable array of three dark colours; a chart with more than three series has to
        /// wrap or choose its own colours.
        /// </summary>
        public static Color[] SeriesColorArray = { Color.FromArgb(128, 0, 0), Color.FromArgb(0, 128, 0), Color.FromArgb(0, 0, 128) };

        static CustomStyles()
        {
            // Only null falls back to Arial; any other value, including an empty string, is used
            // as the font family unchanged.
            if(BaseReportTask.SelectedFontType == null)
                _fontFamily = "Arial";
            else
                _fontFamily = BaseReportTask.SelectedFontType;
            // Dictionary.Add throws on a repeated key, so each style type can be registered only
            // once.
            ControlStyleContainer = new Dictionary<StyleTypeEnum, XRControlStyle>();
            ControlStyleContainer.Add(StyleTypeEnum.EvenRowsStyle, EvenStyleTableReport());
            ControlStyleContainer.Add(StyleTypeEnum.OddRowsStyle, OddStyleTableReport());

            ControlStyleContainer.Add(StyleTypeEnum.TableHeaderStyle, TableHeaderStyle());
            ControlStyleContainer.Add(StyleTypeEnum.TablePassResultStyle, TablePassResultStyle());
            ControlStyleContainer.Add(StyleTypeEnum.TableFailResultStyle, TableFailResultStyle());
            ControlStyleContainer.Add(StyleTypeEnum.TableFailByTargetResultStyle, TableFailByTargetResultStyle());
            ControlStyleContainer.Add(StyleTypeEnum.TitleStyle, TitleStyleReport());
            ControlStyleContainer.Add(StyleTypeEnum.DateTitleStyle, DateTitleStyleReport());
            ControlStyleContainer.Add(StyleTypeEnum.SpecificHarmonicTitleStyle, SpecificHarmonicTitleStyleReport());
            ControlStyleContainer.Add(StyleTypeEnum.EventSummaryStyle, TableEventSummaryStyle());


        }

        /// <summary>
        /// Even and odd rows differ only in background (white and light steel blue), so adjacent
        /// rows alternate in colour with the same borders and alignment.
        /// </summary>
        private static XRControlStyle EvenStyleTableReport()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "Even"
            };
            xrControlStyle1.BackColor = Color.White;
            xrControlStyle1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            xrControlStyle1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            return xrControlStyle1;
        }
        private static XRControlStyle OddStyleTableReport()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "Odd"
            };
            xrControlStyle1.BackColor = Color.LightSteelBlue;
            xrControlStyle1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            xrControlStyle1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            return xrControlStyle1;
        }
        /// <summary>
        /// Sets only a font; colour and alignment come from the control or other styles.
        /// </summary>
        private static XRControlStyle TitleStyleReport()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "TitleStyle"
            };
            xrControlStyle1.Font = new Font(_fontFamily, 10, FontStyle.Bold);
            return xrControlStyle1;
        }
        /// <summary>
        /// The same as the title style but at 8 points, so date lines read smaller than titles.
        /// </summary>
        private static XRControlStyle DateTitleStyleReport()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "DateTitleStyle"
            };
            xrControlStyle1.Font = new Font(_fontFamily, 8, FontStyle.Bold);
            return xrControlStyle1;
        }
        /// <summary>
        /// Matches the title font at 10 points bold and adds a blue-violet text colour.
        /// </summary>
        private static XRControlStyle SpecificHarmonicTitleStyleReport()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "HarmonicTableTitleStyle"
            };
            xrControlStyle1.Font = new Font(_fontFamily, 10, FontStyle.Bold);
            xrControlStyle1.ForeColor = Color.BlueViolet;
            return xrControlStyle1;
        }
        /// <summary>
        /// White text on black with full borders, to set header cells apart from the alternating
        /// data rows.
        /// </summary>
        private static XRControlStyle TableHeaderStyle()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "FENROBEXTableHeader"
            };
            xrControlStyle1.ForeColor = Color.White;
            xrControlStyle1.BackColor = Color.Black;
            xrControlStyle1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            xrControlStyle1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            return xrControlStyle1;
        }
        /// <summary>
        /// Result cells mark outcome by text colour only: green for pass, red for fail and dark
        /// orange for fail by target. All three keep the full borders and middle-left alignment of
        /// the data rows.
        /// </summary>
        private static XRControlStyle TablePassResultStyle()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "Pass"
            };
            xrControlStyle1.ForeColor = Color.Green;
            xrControlStyle1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            xrControlStyle1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            return xrControlStyle1;
        }
        /// <summary>
        /// Black text on a transparent background, so the cell shows whatever lies beneath it, with
        /// full borders.
        /// </summary>
        private static XRControlStyle TableEventSummaryStyle()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "FENROBEXEventSummary"
            };
            xrControlStyle1.ForeColor = Color.Black;
            xrControlStyle1.BackColor = Color.Transparent;
            xrControlStyle1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            xrControlStyle1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            return xrControlStyle1;
        }
        private static XRControlStyle TableFailResultStyle()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "Fail"
            };
            xrControlStyle1.ForeColor = Color.Red;
            xrControlStyle1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            xrControlStyle1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            return xrControlStyle1;
        }
        private static XRControlStyle TableFailByTargetResultStyle()
        {
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "FailByTarget"
            };
            xrControlStyle1.ForeColor = Color.DarkOrange;
            xrControlStyle1.Borders = DevExpress.XtraPrinting.BorderSide.All;
            xrControlStyle1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            return xrControlStyle1;
        }
        /// <summary>
        /// Builds the harmonic table font from _fontFamily at HARMONIC_FONT_SIZE points with the
        /// default regular style.
        /// </summary>
        private static XRControlStyle HarmonicTableStyle()
        {
            XRLabel label1 = new XRLabel();
            XRControlStyle xrControlStyle1 = new XRControlStyle()
            {
                Name = "harmonic"
            };
            xrControlStyle1.Font = new Font(_fontFamily, HARMONIC_FONT_SIZE);
            return xrControlStyle1;
        }
    }
}

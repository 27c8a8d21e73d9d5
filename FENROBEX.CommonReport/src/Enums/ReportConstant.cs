/*
 * Declares two enums, ColumnType with seven members and PrmsOfChartResEnum with three byte-backed
 * members; neither sets explicit values.
 */
using System.Drawing.Printing;
using System.Windows.Media;
using FENROBEX.Data.Measurements;

using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Brushes = System.Drawing.Brushes;
using Brush = System.Drawing.Brush;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using SystemFonts = System.Drawing.SystemFonts;
using Image = System.Drawing.Image;
using StringFormat = System.Drawing.StringFormat;
using Pen = System.Drawing.Pen;
using SizeF = System.Drawing.SizeF;

namespace FENROBEX.CommonReport.Enums
{
    public enum ColumnType
    {
        /// <summary>
        /// Values follow declaration order from zero, so MaxVal is 0 and HighLimit is 6; inserting
        /// or reordering members shifts every later number.
        /// </summary>
        MaxVal,
        MaxLimit,
        MinVal,
        MinLimit,
        ResultPercent,
        // Names the server and other parts use.
        LowLimit,
        HighLimit
    }

    /// <summary>
    /// Byte-backed, so values must stay within 0 to 255.
    /// </summary>
    public enum PrmsOfChartResEnum : byte
    {
        /// <summary>
        /// All is 0, AllRegular is 1 and AllHarmonic is 2.
        /// </summary>
        All,
        AllRegular,
        AllHarmonic
    }
}

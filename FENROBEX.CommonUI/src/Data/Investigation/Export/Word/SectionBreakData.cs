/*
 * Holds plain settings for a section break: an OpenXml page orientation and four integer page
 * margins, with no checks on their values.
 */
namespace FENROBEX.CommonUI.Data.Investigation.Export.Word
{
    public class SectionBreakData
    {
        public DocumentFormat.OpenXml.Wordprocessing.PageOrientationValues Orientation { get; set; }

        public int TopMargin { get; set; }

        public int BottomMargin { get; set; }

        public int LeftMargin { get; set; }

        public int RightMargin { get; set; }
    }
}

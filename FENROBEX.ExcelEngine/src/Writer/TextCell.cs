/*
 * Builds a cell that holds its text inline rather than in a shared string table. For example,
 * header "A" with index 3 gives reference A3.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace FENROBEX.ExcelEngine.Writer
{
    public class TextCell : Cell
    {
        public TextCell(string header, string text, int index)
        {
            this.DataType = CellValues.InlineString;
            this.CellReference = header + index;
            this.InlineString = new InlineString() { Text = new Text { Text = text } };
        }
    }


}

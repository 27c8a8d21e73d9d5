/*
 * Builds a spreadsheet cell that stores a DateTime as an OLE Automation date number and applies
 * cell format index 1 to it.
 */
using System;
using System.Globalization;
using DocumentFormat.OpenXml;  
using DocumentFormat.OpenXml.Spreadsheet;

namespace FENROBEX.ExcelEngine.Writer
{
    public class DateCell : Cell
    {        
        public DateCell( string header, DateTime dateTime , int index)
        {
            this.DataType = CellValues.Number;
            this.CellReference = header + index;
            this.StyleIndex = 1;
            CellValue cellvalue = new CellValue();
            // For example, 2000-01-01 00:00 becomes 36526. The invariant culture keeps '.' as the
            // decimal separator whatever the machine locale.
            cellvalue.Text = dateTime.ToOADate().ToString(CultureInfo.InvariantCulture);
            this.CellValue = cellvalue;
        }
    }
}

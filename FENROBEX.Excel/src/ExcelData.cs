/*
 * Holds a workbook's sheets in a list that the constructor creates empty, ready for adding sheets.
 */
using System.Collections.Generic;

namespace FENROBEX.Excel
{
    public class ExcelData
    {
        public List<ExcelDataSheet> ExcelSheets { get; set; }

        public ExcelData()
        {
            ExcelSheets = new List<ExcelDataSheet>();
        }
    }
}

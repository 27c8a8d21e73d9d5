/*
 * Describes a table-like block: header texts, a list of Open XML cell value types, and rows of
 * string values. The constructor creates all three lists empty.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;

namespace FENROBEX.Excel
{
    public class ExcelDataBlock : IExcelDataBlock
    {
        public List<string> ColumnsHeaders { get; set; }

        public List<CellValues> ColumnsCellValues { get; set; }

        public List<List<string>> DataRows { get; set; }

        /// <summary>
        /// A plain flag with no logic here.
        /// </summary>
        public bool IsDisplayAsTable { get; set; }

        public ExcelDataBlock()
        {
            ColumnsHeaders = new List<string>();
            DataRows = new List<List<string>>();
            ColumnsCellValues = new List<CellValues>();
        }
    }
}

/*
 * Groups one sheet's name, its direction (AUTO unless set) and an ordered list of blocks, which
 * may be table, image or spacing blocks.
 */
using System.Collections.Generic;

namespace FENROBEX.Excel
{
    public class ExcelDataSheet
    {
        public List<IExcelDataBlock> ExcelBlocks { get; set; }

        public string SheetName { get; set; }

        public ExcelSheetDirectionType SheetDirection { get; set; } = ExcelSheetDirectionType.AUTO;

        public ExcelDataSheet()
        {
            ExcelBlocks = new List<IExcelDataBlock>();
        }
    }
}

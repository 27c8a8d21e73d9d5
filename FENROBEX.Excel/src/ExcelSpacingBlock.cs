/*
 * A block that holds only a row count, given to its constructor.
 */
namespace FENROBEX.Excel
{
    public class ExcelSpacingBlock : IExcelDataBlock
    {
        public int NumOfRows { get; set; }

        public ExcelSpacingBlock(int numOfRows)
        {
            NumOfRows = numOfRows;
        }
    }
}

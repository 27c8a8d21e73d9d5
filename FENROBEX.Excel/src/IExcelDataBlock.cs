namespace FENROBEX.Excel
{
    /// <summary>
    /// A block placed on an <see cref="ExcelDataSheet"/>: a table (<see cref="ExcelDataBlock"/>), an image
    /// (<see cref="ExcelImageBlock"/>) or blank rows (<see cref="ExcelSpacingBlock"/>); ExcelEngine tells them apart by type.
    /// </summary>
    public interface IExcelDataBlock
    {
    }
}

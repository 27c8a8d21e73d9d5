/*
 * Public fields for one table's name, row count and size figures; units are not defined here.
 */
namespace FENROBEX.Server.DataBase.DBFramework
{
    public class TableInfo
    {
        public string Name;
        public double UsedDataSize;
        public int Rows;
        public double IndexSize;
        public double UnusedSize;
        public double ReservedSize;
    }
}

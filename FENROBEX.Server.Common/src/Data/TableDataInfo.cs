namespace FENROBEX.Server.Common.Data
{
    /// <summary>
    /// Size figures of one database table, as the DAL returns them (copied from the DB framework's
    /// TableInfo): name, row count and the used, index, unused and reserved sizes.
    /// </summary>
    public class TableDataInfo
    {
        public string Name;
        public int Rows;
        public double UsedDataSize;
        public double IndexSize;
        public double UnusedSize;
        public double ReservedSize;
    }
}

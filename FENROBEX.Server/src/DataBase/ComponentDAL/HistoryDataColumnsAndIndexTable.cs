/*
 * Holds the index table name fixed at construction; the regular and harmonic subclasses add the
 * column details kept for that table.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public class HistoryDataColumnsAndIndexTable
    {
        private string _IndexTableName;
        public HistoryDataColumnsAndIndexTable(string indexTableName)
        {
            _IndexTableName = indexTableName;
        }

        public string IndexTableName {
            get {
                return _IndexTableName;
            }
        }
    }
}

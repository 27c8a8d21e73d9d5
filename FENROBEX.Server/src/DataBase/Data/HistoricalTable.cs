/*
 * Holds a history index table's name and numeric id, both set once in the constructor and exposed
 * read-only; TableNameAndColumnNameAndIndex wraps one of these for each entry.
 */
namespace FENROBEX.Server.DataBase.Data
{
    public class HistoricalTable
    {
        string _HistoricalIndexTableName;
        int _HistoricalIndexTableID;
        public HistoricalTable(string historicalIndexTable,int id)
        {
            _HistoricalIndexTableName = historicalIndexTable;
            _HistoricalIndexTableID = id;
        }
        public string HistoricalIndexTableName
        {
            get { return _HistoricalIndexTableName; }
        }

        public int HistoricalIndexTableID
        {
            get { return _HistoricalIndexTableID; }
        }
    }
}

/*
 * Couples a table-and-column pair with the history index table it maps to, plus an optional
 * harmonic and a database type. Identity rests solely on the table-and-column pair. Equals and
 * GetHashCode both delegate to it, so the index table name, id, harmonic and DBType never affect
 * matching. As a result, a probe key carrying id 0 still finds a stored entry that has a real id.
 */
using System;

namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// Maps a table and column to its history index table. It can also carry a harmonic number and
    /// a database type. Keys built only for lookups leave the index id at 0.
    /// </summary>
    public class TableNameAndColumnNameAndIndex
    {
        TableNameAndColumnName _tableNameAndColumnName;
        HistoricalTable _historicalTable;
        public TableNameAndColumnNameAndIndex(string TableName, string ColumnName, string historicalIndexTable, int id = 0, short? harmonic = null)
        {
            HarmonicNum = harmonic;
            _tableNameAndColumnName = new TableNameAndColumnName(TableName, ColumnName);
            _historicalTable = new HistoricalTable(historicalIndexTable, id);
        }

        public TableNameAndColumnName TableNameAndColumnName
        {
            get { return _tableNameAndColumnName; }
            private set { _tableNameAndColumnName = value; }
        }

        public string HistoricalIndexTableName
        {
            get { return _historicalTable.HistoricalIndexTableName; }
        }

        public int HistoricalIndexTableID
        {
            get { return _historicalTable.HistoricalIndexTableID; }
        }

        public short? HarmonicNum { get; set; }

        public DBDataType DBType{ get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is TableNameAndColumnNameAndIndex))
            {
                return false;
            }

            if (((TableNameAndColumnNameAndIndex)obj).TableNameAndColumnName.Equals(_tableNameAndColumnName))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return _tableNameAndColumnName.GetHashCode();
        }

        public override string ToString()
        {
            // Leaves out the id and the harmonic, so entries for different harmonics of the same
            // column print identically.
            return _tableNameAndColumnName.ToString()
                +" Index Table Name: "+ _historicalTable.HistoricalIndexTableName;

        }


        /// <summary>
        /// Copies the table, column, index table name and id but takes the harmonic from the
        /// argument, so the copy equals this entry. DBType is not copied and starts at the default
        /// value of DBDataType.
        /// </summary>
        public TableNameAndColumnNameAndIndex Clone(short? harmonic)
        {
            TableNameAndColumnNameAndIndex NewTableNameAndColumn =
                new TableNameAndColumnNameAndIndex(_tableNameAndColumnName.TableName,
                _tableNameAndColumnName.ColumnName, _historicalTable.HistoricalIndexTableName,
                _historicalTable.HistoricalIndexTableID, harmonic);
            return NewTableNameAndColumn;
        }
    }
}

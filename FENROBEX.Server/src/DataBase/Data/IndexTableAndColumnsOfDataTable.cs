/*
 * Groups the columns that belong to one index table. The constructor records the table name and
 * seeds the list with a first column, so the list is never empty. AddColumn then appends more
 * columns in call order.
 */
using System.Collections.Generic;

namespace FENROBEX.Server.DataBase.Data
{
    public class IndexTableAndColumnsOfDataTable
    {
        string _indexTableName;
        List<DataTableColumn> _historicalDataColumnList;
        public IndexTableAndColumnsOfDataTable(string indexTable, string columnName, DBDataType columnType)
        {
            _indexTableName = indexTable;
            _historicalDataColumnList = new List<DataTableColumn>();
            DataTableColumn colum=new DataTableColumn(columnName,columnType);
            _historicalDataColumnList.Add(colum);
        }
        public string IndexTable
        {
            get
            {
                return _indexTableName;
            }
        }
        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove through it change this
        /// object's columns.
        /// </summary>
        public List<DataTableColumn> HistoricalDataColumnList
        {
            get
            {
                return _historicalDataColumnList;
            }
        }
        /// <summary>
        /// Appends without checking for a repeated column name, so the same name can appear twice.
        /// </summary>
        public void AddColumn(string columnName,DBDataType columnType)
        {
            DataTableColumn colum = new DataTableColumn(columnName, columnType);
            _historicalDataColumnList.Add(colum);
        }
    }
}

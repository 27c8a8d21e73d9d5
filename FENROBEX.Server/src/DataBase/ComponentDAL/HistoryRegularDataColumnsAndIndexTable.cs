/*
 * Records the plain column names for one index table in insertion order, duplicates included.
 */
using System.Collections.Generic;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public class HistoryRegularDataColumnsAndIndexTable : HistoryDataColumnsAndIndexTable
    {
        private List<string> _ColumnList;

        public HistoryRegularDataColumnsAndIndexTable(string indexTableName) : base(indexTableName)
        {
            _ColumnList = new List<string>();
        }
        public void AddColumn(string columnName)
        {
            _ColumnList.Add(columnName);
        }
        /// <summary>
        /// Returns the live list, so changes made by the caller show up here.
        /// </summary>
        public List<string> GetColumnList()
        {
            return _ColumnList;
        }
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList { get; set; }
    }
}

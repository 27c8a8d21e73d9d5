/*
 * Holds what a bulk copy needs: a source DataTable, the destination table name, copy options and a
 * list of column names. It also gives a fixed batch size. The constructor stores the references it
 * is passed and checks none of them.
 */
using FENROBEX.Server.DataBase.Data;
using System.Collections.Generic;

using System.Data;


namespace FENROBEX.Server.DataBase.DBFramework
{
    public class BulkInfo
    {
        /// <summary>
        /// Rows per batch as returned by GetBatchSize; the value is a constant, so it is the same
        /// for every instance.
        /// </summary>
        private const int BATCH_SIZE = 5000;

        public string DestinationTable { get; private set; }
        public DataTable SourceDataTable { get; private set; }
        public BulkCopyOptions SqlBulkCopyOptions { get; private set; }
        public List<string> ColumnNamesList { get; private set; }

        public BulkInfo(DataTable dataTable, string destinationTable, BulkCopyOptions sqlBulkCopyOptions, List<string> columnNamesList)
        {
            DestinationTable = destinationTable;
            SqlBulkCopyOptions = sqlBulkCopyOptions;
            SourceDataTable = dataTable;
            ColumnNamesList = columnNamesList;
        }

        public int GetBatchSize()
        {
            return BATCH_SIZE;
        }
    }
}

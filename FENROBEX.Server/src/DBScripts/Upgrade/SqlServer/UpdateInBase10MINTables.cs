/*
 * Rebuilds the historical tables listed in Historicaly_DataMapping for parameters whose name
 * contains B10MIN. Rows are grouped by table. Columns whose parameter contains _QAVG_ or QSAMPLE
 * are kept and the rest are removed. Kept columns are renamed Col_1..Col_n in read order, and
 * their mapping rows are rewritten with _QAVG_ turned into _QSAMPLE_. SQL Server alters each table
 * in place with DROP COLUMN and sp_rename. SQLite rebuilds each table at once through
 * Update10BaseMsrPrmsDataTable. Any other agent type is left unchanged. Both paths finish with one
 * batch that deletes the old mappings, inserts the new ones and zeroes Resolution_2 and
 * Resolution_3 for B10MIN parameters.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    /// <summary>
    /// Update the in base 10 MIN tables names and columns
    /// from 1.0.0.5 to 1.0.0.6
    /// </summary>
    public class UpdateInBase10MINTables : IUpgradeItem
    {
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.5"; }
        }

        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.6"; }
        }

        public DatabaseScriptType DBScriptType
        {
            get { return DatabaseScriptType.Component; }
        }

        public void DoUpgrade(DataAgent dataAgent)
        {
            if (dataAgent is SqlDataAgent)
            {
                Update10BaseMsrPrmsDataAndMapMSSQL(dataAgent);
            }
            else if (dataAgent is SQLiteDataAgent)
            {
                Update10BaseMsrPrmsDataAndMapSqlite(dataAgent);
            }
        }

        private void Update10BaseMsrPrmsDataAndMapMSSQL(DataAgent dataAgent)
        {
            ScriptQuery scriptQuery = new ScriptQuery(
                "SELECT ParameterName, TableName, ColumnName, Index_ID " +
                "FROM Historicaly_DataMapping WHERE ParameterName LIKE '%B10MIN%'");

            List<ScriptQuery> scriptQueryes = new List<ScriptQuery>();
            // The key is the historical table name. Each tuple holds the old column name, whether
            // to remove it, Index_ID narrowed to a byte, and the parameter name, in the order the
            // reader returned them.
            Dictionary<string, List<Tuple<string, bool, byte, string>>> allHistTableList = new Dictionary<string, List<Tuple<string, bool, byte, string>>>();
            using (DbDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
            {
                while (dataReader.Read())
                {
                    string parameter = dataReader.GetString(0);
                    string tableName = dataReader.GetString(1);
                    string columnName = dataReader.GetString(2);
                    int index = dataReader.GetInt32(3);

                    List<Tuple<string, bool, byte, string>> hisCNamelist = null;
                    if (!allHistTableList.TryGetValue(tableName, out hisCNamelist))
                    {
                        hisCNamelist = new List<Tuple<string, bool, byte, string>>();
                        allHistTableList.Add(tableName, hisCNamelist);
                    }
                    // Example: a parameter containing _QAVG_ or QSAMPLE is kept, while one with
                    // neither substring is marked for removal.
                    bool isDelete = true;
                    if (parameter.Contains("_QAVG_") || parameter.Contains("QSAMPLE"))
                    {
                        isDelete = false;
                    }
                    var tuple = new Tuple<string, bool, byte, string>(columnName, isDelete, (byte)index, parameter);
                    hisCNamelist.Add(tuple);
                }
            }
            // The old B10MIN mappings are queued ahead of the re-inserts, because every one of
            // them is replaced by a row that points at a Col_n name.
            scriptQuery = new ScriptQuery(
                "DELETE FROM Historicaly_DataMapping WHERE ParameterName LIKE '%B10MIN%';");
            scriptQueryes.Add(scriptQuery);

            foreach (var tableInfo in allHistTableList)
            {
                string tName = tableInfo.Key;
                List<Tuple<string, bool, byte, string>> arylist = tableInfo.Value;
                // The loop walks backwards so RemoveAt does not shift entries that have not been
                // visited yet. Afterwards arylist holds only the kept columns, in their original
                // relative order.
                for (int i = arylist.Count - 1; i >= 0; i--)
                {
                    string col = arylist[i].Item1;
                    bool isDelete = arylist[i].Item2; 
                    if (isDelete)
                    {
                        scriptQuery = new ScriptQuery(
                            "ALTER TABLE " + tName + " DROP COLUMN " + col + ";");
                        scriptQueryes.Add(scriptQuery);
                        arylist.RemoveAt(i);
                    }
                }

                for(int i=0;i<arylist.Count;i++)
                {
                    string col = arylist[i].Item1;
                    string param = arylist[i].Item4;
                    byte index = arylist[i].Item3;
                    // Numbering uses the position after removal. With old columns A, B, C where B
                    // is dropped, A becomes Col_1 and C becomes Col_2.
                    string newCol = "Col_" + (i + 1).ToString();
                    scriptQuery = new ScriptQuery(
                        "EXEC sp_rename @ColumnName, @NewColumnName, 'COLUMN';");
                    scriptQuery.AddParameter("ColumnName", tName + "." + col);
                    scriptQuery.AddParameter("NewColumnName", newCol);
                    scriptQueryes.Add(scriptQuery);

                    // Index_ID carries over unchanged, and only the _QAVG_ segment of the name is
                    // rewritten. Names that already contain QSAMPLE are inserted as they were.
                    param = param.Replace("_QAVG_", "_QSAMPLE_");
                    scriptQuery = new ScriptQuery(
                            "INSERT INTO Historicaly_DataMapping (ParameterName,TableName,ColumnName,Index_ID) VALUES " +
                            "('" + param + "','" + tName + "','" + newCol + "'," + index.ToString() + ")");
                    scriptQueryes.Add(scriptQuery);
                }

            }

            scriptQuery = new ScriptQuery(
                "UPDATE MeasurementParameters SET Resolution_2 = 0, Resolution_3 = 0 " +
                "WHERE Parameter LIKE '%B10MIN%';");
            scriptQueryes.Add(scriptQuery);
            // Nothing in scriptQueryes runs until this single call, after the loop over all
            // tables.
            dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQueryes);
        }

        private void Update10BaseMsrPrmsDataAndMapSqlite(DataAgent dataAgent)
        {
            ScriptQuery read10BaseHistTablesScriptQuery = new ScriptQuery(
                "SELECT ParameterName, TableName, ColumnName, Index_ID " +
                "FROM Historicaly_DataMapping WHERE ParameterName LIKE '%B10MIN%'");

            List<ScriptQuery> scriptQueryes = new List<ScriptQuery>();
            Dictionary<string, List<Tuple<string, bool, byte, string>>> allHistTableList = new Dictionary<string, List<Tuple<string, bool, byte, string>>>();
            using (DbDataReader dataReader = dataAgent.ExecuteReader(read10BaseHistTablesScriptQuery))
            {
                while (dataReader.Read())
                {
                    string parameter = dataReader.GetString(0);
                    string tableName = dataReader.GetString(1);
                    string columnName = dataReader.GetString(2);
                    int index = dataReader.GetInt32(3);

                    List<Tuple<string, bool, byte, string>> hisCNamelist = null;
                    if (!allHistTableList.TryGetValue(tableName, out hisCNamelist))
                    {
                        hisCNamelist = new List<Tuple<string, bool, byte, string>>();
                        allHistTableList.Add(tableName, hisCNamelist);
                    }
                    bool isDelete = true;
                    if(parameter.Contains("_QAVG_") || parameter.Contains("QSAMPLE"))
                    {
                        isDelete = false;
                    }
                    var tuple = new Tuple<string, bool, byte, string>(columnName, isDelete, (byte)index,parameter);
                    hisCNamelist.Add(tuple);
                }
            }
            ScriptQuery deleteBaseScriptQuery = new ScriptQuery(
                "DELETE FROM Historicaly_DataMapping WHERE ParameterName LIKE '%B10MIN%';");
            scriptQueryes.Add(deleteBaseScriptQuery);

            foreach (var tableInfo in allHistTableList)
            {
                string tName = tableInfo.Key;
                // Only the result schema is needed here, so one row is enough. Each column's
                // declared type is read from the DataTypeName field.
                ScriptQuery readDataTableScriptQuery = new ScriptQuery("SELECT * FROM " + tName + " LIMIT 1;");
                string dType = null;
                using (DbDataReader dataReader = dataAgent.ExecuteReader(readDataTableScriptQuery))
                {
                    DataTable schemaTable = dataReader.GetSchemaTable();
                    // The loop takes the type of the second schema row and then breaks. If the
                    // table has only one column, it takes that column's type; if the schema has no
                    // rows, it stays null. Example: columns TimeID integer, X REAL give dType
                    // "REAL". Every new Col_n column is declared with this one type.
                    int iCount = 0;
                    foreach (DataRow row in schemaTable.Rows)
                    {
                        dType = (string)row[schemaTable.Columns["DataTypeName"]];
                        if (iCount == 1)
                        {
                            break;
                        }
                        iCount++;
                    }
                }

                List<Tuple<string, bool, byte, string>> arylist = tableInfo.Value;
                // No DROP COLUMN is issued on this path. Removed columns disappear because the
                // rebuilt table lists only the kept columns.
                for (int i = arylist.Count - 1; i >= 0; i--)
                {
                    bool isDelete = arylist[i].Item2;
                    if (isDelete)
                    {
                        arylist.RemoveAt(i);
                    }
                }

                // Three comma lists are built in the same order, so INSERT…SELECT maps old to new
                // by position. With kept old columns A and C they become "TimeID,Col_1,Col_2",
                // "TimeID integer PRIMARY KEY,Col_1 REAL,Col_2 REAL" and "TimeID,A,C".
                StringBuilder removeKeepColumnNameStrBuilder = new StringBuilder();
                removeKeepColumnNameStrBuilder.Append("TimeID,");
                StringBuilder columnWithTypeStrBuilder = new StringBuilder();
                columnWithTypeStrBuilder.Append("TimeID integer PRIMARY KEY,");

                StringBuilder columnOldListStrBuilder = new StringBuilder();
                columnOldListStrBuilder.Append("TimeID,");
                for (int i = 0; i < arylist.Count; i++)
                {
                    string col = arylist[i].Item1;
                    columnOldListStrBuilder.Append(col).Append(",");

                    string param = arylist[i].Item4;
                    byte index = arylist[i].Item3;
                    string newCol = "Col_" + (i + 1).ToString();
                    removeKeepColumnNameStrBuilder.Append(newCol).Append(",");
                    columnWithTypeStrBuilder.Append(newCol).Append(" ").Append(dType).Append(",");

                    param = param.Replace("_QAVG_", "_QSAMPLE_");
                    ScriptQuery insert10MinNewSMPQuery = new ScriptQuery(
                        "INSERT INTO Historicaly_DataMapping (ParameterName,TableName,ColumnName,Index_ID) VALUES " +
                        "('" + param + "','" + tName + "','" + newCol + "'," + index.ToString() + ")");
                    scriptQueryes.Add(insert10MinNewSMPQuery);
                }

                StringBuilder columnListStrBuilderOld = columnOldListStrBuilder;
                int newLen = columnListStrBuilderOld.Length - 1;
                columnListStrBuilderOld.Length = newLen;
                StringBuilder columnListStrBuilderNew = removeKeepColumnNameStrBuilder;
                newLen = columnListStrBuilderNew.Length - 1;
                columnListStrBuilderNew.Length = newLen;
                StringBuilder columnWithTypeListStrBuilderNew = columnWithTypeStrBuilder;
                newLen = columnWithTypeListStrBuilderNew.Length - 1;
                columnWithTypeListStrBuilderNew.Length = newLen;
                // Each table is rebuilt immediately, before the mapping changes queued in
                // scriptQueryes are executed at the end.
                Update10BaseMsrPrmsDataTable(dataAgent, tName, columnWithTypeStrBuilder.ToString(), 
                    removeKeepColumnNameStrBuilder.ToString(), columnOldListStrBuilder.ToString());
            }

            ScriptQuery update10BaseMsrPrmsScriptQuery2 = new ScriptQuery(
                "UPDATE MeasurementParameters SET Resolution_2 = 0, Resolution_3 = 0 " +
                "WHERE Parameter LIKE '%B10MIN%';");
            scriptQueryes.Add(update10BaseMsrPrmsScriptQuery2);
            dataAgent.ExecuteNonQueryWithoutOpenConnection(scriptQueryes);
        }

        /// <summary>
        /// Rebuilds one table in a single script. The rename frees the original name for CREATE
        /// TABLE. The data is copied from the _old table before it is dropped. The TimeID index,
        /// named In_ plus the table name, is recreated on the new table. Any column absent from the
        /// lists is lost.
        /// </summary>
        private void Update10BaseMsrPrmsDataTable(DataAgent dataAgent, string dataTableName, string columnWithTypeListStrnNew, string columnListStrNew, string columnListStrOld)
        {
            StringBuilder tsqlStrBuild = new StringBuilder();
            string tmpOldTableName = dataTableName + "_old";
            tsqlStrBuild.Append("ALTER TABLE " + dataTableName + " RENAME TO " + tmpOldTableName + ";");
            tsqlStrBuild.Append("CREATE TABLE " + dataTableName + "(" + columnWithTypeListStrnNew + ");");
            tsqlStrBuild.Append("INSERT INTO " + dataTableName + "(" + columnListStrNew + ") SELECT " + columnListStrOld + " FROM " + tmpOldTableName + ";");
            tsqlStrBuild.Append("DROP TABLE " + tmpOldTableName + ";");
            tsqlStrBuild.Append("CREATE INDEX In_" + dataTableName + " ON " + dataTableName + "(TimeID);");
            ScriptQuery dataTableScriptQuery = new ScriptQuery(
                tsqlStrBuild.ToString());
            dataAgent.ExecuteNonQueryWithoutOpenConnection(dataTableScriptQuery);
        }

    }
}

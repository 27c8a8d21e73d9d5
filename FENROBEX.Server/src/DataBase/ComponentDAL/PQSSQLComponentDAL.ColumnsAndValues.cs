/*
 * Builds the pieces that this partial data-access class uses to write to SQL Server. These are a
 * parameterised UPDATE that marks measurement parameters by keyword, a mapping from the code's own
 * data types to SqlDbType, and groupings of table/column pairs by table. Holder classes turn
 * per-column values into the comma-led VALUES fragment and the "column = value" SET fragment of an
 * insert or update, using either named parameters (@valN, @pN) or literal text. In every holder, a
 * value's list index must line up with its column's index in UpdateColumnNames. Two helpers reduce
 * a configuration history to entries with strictly rising IDs.
 */
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using FENROBEX.Server.DataBase.Data;
using Microsoft.SqlServer.Management.Smo;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Decline Measurement Parameters

        /// <summary>
        /// Creates a query of the format: UPDATE MeasurementParameters SET FetchDataMethodFlag = @fetchMethod WHERE Parameter LIKE @...
        /// updates the parameters of the string appropriately.
        /// </summary>
        /// <param name="fetchingMethod">The fetching method to set.</param>
        /// <param name="keywords">The keywords which characterize the measurements to decline data fetching for.</param>
        /// <param name="prmNameToValMap">The output mapping between parameter names in the result query to their values.</param>
        /// <returns>The updating query to fetch the parameters, with appropriate names for the parameters.</returns>
        private string CreateUpdateQueryFromParameterKeywords(FetchingMethodEnum fetchingMethod, List<string> keywords,
            out Dictionary<String, String> prmNameToValMap)
        {
            prmNameToValMap = new Dictionary<string, string>();

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE MeasurementParameters SET FetchDataMethodFlag = @fetchMethod WHERE Parameter LIKE @prmName0");

            // The enum goes into the map as the text of its Int16 value, so a member with value 2
            // is stored as "2".
            prmNameToValMap.Add("fetchMethod", ((Int16)fetchingMethod).ToString());
            // keywords must hold at least one item, or this line throws. In a SQL Server LIKE
            // pattern [_] matches a literal underscore, so "%[_]RMS[_]%" matches any Parameter
            // containing "_RMS_" anywhere, not a bare "RMS" at the start or end.
            prmNameToValMap.Add("prmName0", "%[_]" + keywords[0] + "[_]%");

            if (keywords.Count > 1)
            {
                // Each further keyword adds an AND condition, so a row is updated only when its
                // Parameter contains every keyword. For ["V","RMS"] the query ends "LIKE @prmName0
                // AND Parameter LIKE @prmName1", and the map holds prmName0 = "%[_]V[_]%" and
                // prmName1 = "%[_]RMS[_]%".
                for (int i = 1; i < keywords.Count; i++)
                {
                    // Names come from the loop index, so they are unique and match the map keys.
                    // The keys leave out the @ that the query text uses.
                    string prmName = "prmName" + i.ToString();
                    sb.Append(" AND Parameter LIKE @" + prmName);
                    prmNameToValMap.Add(prmName, "%[_]" + keywords[i] + "[_]%");
                }
            }

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Maps the code's database type enum onto SqlDbType for typed SQL parameters. String
        /// becomes NVarChar and ByteArray becomes VarBinary, with no length set here. Any enum
        /// member not listed throws NotSupportedException.
        /// </summary>
        private SqlDbType GetMSSQLType(DBDataType dataType)
        {
            switch (dataType)
            {
                case DBDataType.Integer:
                    return SqlDbType.Int;
                case DBDataType.Long:
                    return SqlDbType.BigInt;
                case DBDataType.String:
                    return SqlDbType.NVarChar;
                case DBDataType.Real:
                    return SqlDbType.Real;
                case DBDataType.Float:
                    return SqlDbType.Float;
                case DBDataType.DateTime:
                    return SqlDbType.DateTime;
                case DBDataType.Boolean:
                    return SqlDbType.Bit;
                case DBDataType.ByteArray:
                    return SqlDbType.VarBinary;
                case DBDataType.Decimal:
                    return SqlDbType.Decimal;
                default:
                    throw new NotSupportedException("The type " + dataType.ToString() + " is not suported.");
            }
        }

        #region SaveConfigurationChanges

        /// <summary>
        /// Groups column/value pairs by table. values is matched to the column list by position, so
        /// it needs at least as many items, and each ColumnAndValue keeps that position as its ID.
        /// Example: [(A,x),(B,y),(A,z)] with values [v0,v1,v2] gives A -&gt; [(x,v0,0),(z,v2,2)]
        /// and B -&gt; [(y,v1,1)]. An empty input gives an empty dictionary.
        /// </summary>
        private Dictionary<string, List<ColumnAndValue>> GetTableNameToColumnAndValueDictionary(
            List<TableNameAndColumnName> tableNameAndColumnNameList,List<byte[]> values)
        {
            // The first pass collects distinct table names so each table gets exactly one list
            // before the second pass fills them. The second pass keeps the input order within each
            // table.
            HashSet<string> tableNames = new HashSet<string>();

            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                tableNames.Add(tableNameAndColumnNameList[i].TableName);
            }

            Dictionary<string, List<ColumnAndValue>> tableNameToColumnNamesAndValues = new Dictionary<string, List<ColumnAndValue>>();

            foreach (string tableName in tableNames)
            {
                List<ColumnAndValue> theList = new List<ColumnAndValue>();
                tableNameToColumnNamesAndValues.Add(tableName, theList);
            }
            
            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                string tableName = tableNameAndColumnNameList[i].TableName;

                ColumnAndValue columnAndValue=new ColumnAndValue(
                    tableNameAndColumnNameList[i].ColumnName,values[i],i);

                tableNameToColumnNamesAndValues[tableName].Add(columnAndValue);
            }

            return tableNameToColumnNamesAndValues;
        }

        /// <summary>
        /// Same grouping as the single-value overload, but each column carries the whole list found
        /// at the same position in valueMatrix, and no position ID is kept.
        /// </summary>
        private Dictionary<string, List<ColumnAndValues>> GetTableNameToColumnAndValueDictionary(
            List<TableNameAndColumnName> tableNameAndColumnNameList, List<List<byte[]>> valueMatrix)
        {
            HashSet<string> tableNames = new HashSet<string>();

            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                tableNames.Add(tableNameAndColumnNameList[i].TableName);
            }

            Dictionary<string, List<ColumnAndValues>> tableNameToColumnNamesAndValues = new Dictionary<string, List<ColumnAndValues>>();

            foreach (string tableName in tableNames)
            {
                List<ColumnAndValues> theList = new List<ColumnAndValues>();
                tableNameToColumnNamesAndValues.Add(tableName, theList);
            }

            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                string tableName = tableNameAndColumnNameList[i].TableName;

                ColumnAndValues columnAndValues = new ColumnAndValues(
                    tableNameAndColumnNameList[i].ColumnName, valueMatrix[i]);

                tableNameToColumnNamesAndValues[tableName].Add(columnAndValues);
            }

            return tableNameToColumnNamesAndValues;
        }

        /// <summary>
        /// Holds one column name, its raw value bytes and the input position it came from.
        /// ColumnNames returns the single name it was built with.
        /// </summary>
        private class ColumnAndValue
        {
            private string _ColumnName;
            private byte[] _Value;
            private int _ID;

            public ColumnAndValue(string columnName, byte[] value, int id)
            {
                _ColumnName = columnName;
                _Value = value;
                _ID = id;
            }

            public string ColumnNames
            {
                get { return _ColumnName; }
            }


            public byte[] Value
            {
                get { return _Value; }
            }

            public int ID
            {
                get { return _ID; }
            }
        }

        /// <summary>
        /// Holds one column name with the list of value byte arrays for that column. The list is
        /// the caller's own instance, stored by reference.
        /// </summary>
        private class ColumnAndValues
        {
            private string _ColumnName;
            private List<byte[]> _ValueList;

            public ColumnAndValues(string columnName, List<byte[]> valueList)
            {
                _ColumnName = columnName;
                _ValueList = valueList;
            }

            public string ColumnNames
            {
                get { return _ColumnName; }
            }


            public List<byte[]> ValueList
            {
                get { return _ValueList; }
            }
        }

        #endregion

        #region SaveMeasurementsData

        /// <summary>
        /// Groups column names by table in one pass. It creates each table's list the first time
        /// the table is seen and appends after that, so column order within a table follows the
        /// input. A column repeated for the same table is added again, not merged.
        /// </summary>
        private Dictionary<string, List<string>> GetTableNameToColumnDictionary(
    List<TableNameAndColumnName> tableNameAndColumnNameList)
        {
            Dictionary<string, List<string>> tableNameToColumnNames = new Dictionary<string, List<string>>();

            foreach (var item in tableNameAndColumnNameList)
            {
                List<string> columnList = null;

                if (tableNameToColumnNames.TryGetValue(item.TableName, out columnList))
                {
                    string columnName = item.ColumnName;
                    columnList.Add(columnName);
                }
                else
                {
                    string columnName = item.ColumnName;
                    string tableName = item.TableName;

                    columnList = new List<string>();
                    columnList.Add(columnName);
                    tableNameToColumnNames.Add(tableName, columnList);
                }
            }

            return tableNameToColumnNames;
        }

        #region Query Parameters

        /// <summary>
        /// Base holder for one row of a history table: a time range, INSERT column names kept in a
        /// StringBuilder the caller appends to, the columns for the SET part of an UPDATE, and an
        /// index table name. Subclasses read UpdateColumnNames by the same index as their values.
        /// </summary>
        protected class HistoryDataTableColumnsAndValue
        {
            protected long _StartTime;
            protected long _EndTime;
            protected StringBuilder _InsertColumnNames;
            protected List<string> _UpdateColumnNames;
            protected string _IndexTableName;

            public HistoryDataTableColumnsAndValue()
            {
                _InsertColumnNames = new StringBuilder();
                _UpdateColumnNames = new List<string>();
            }

            public long StartTime { get { return _StartTime; } set { _StartTime = value; } }
            public long EndTime { get { return _EndTime; } set { _EndTime = value; } }
            public StringBuilder InsertColumnNames { get { return _InsertColumnNames; } set { _InsertColumnNames = value; } }
            public List<string> UpdateColumnNames { get { return _UpdateColumnNames; } set { _UpdateColumnNames = value; } }
            public string IndexTableName { get { return _IndexTableName; } set { _IndexTableName = value; } }
        }

        protected class HistoryRegularDataTableColumnsAndValue : HistoryDataTableColumnsAndValue
        {
            private List<float> _Values;

            public HistoryRegularDataTableColumnsAndValue()
            {
                _Values = new List<float>();
            }

            public List<float> Values { get { return _Values; } set { _Values = value; } }

            public void GetInsertValuesStringAndUpdateStringForRow(out string insertValuesString,
                out string updateColumnsAndValuesString, out List<string> valNameList, out List<float> valList)
            {
                valList = new List<float>();
                valNameList = new List<string>();
                StringBuilder insertStr = new StringBuilder();
                StringBuilder updateStr = new StringBuilder();

                int countVal = _Values.Count;
                for (int i = 0; i < countVal; i++)
                {
                    float val = _Values[i];
                    string paramName = "val" + i.ToString();
                    insertStr.Append("," + "@" + paramName);
                    updateStr.Append(_UpdateColumnNames[i] + " = " + "@" + paramName + ",");
                    valNameList.Add(paramName);
                    // NaN and both infinities are all passed on as NaN, so the caller sees one
                    // marker for any non-finite reading.
                    if (float.IsNaN(val) || float.IsInfinity(val))
                    {
                        valList.Add(float.NaN);
                    }
                    else
                    {
                        valList.Add(val);
                    }
                }

                insertValuesString = insertStr.ToString();

                string tmpUpdateColumnsAndValuesString = updateStr.ToString();
                // Dropping the last character removes the trailing comma. With no values the
                // string is empty and Substring(0, -1) throws, so at least one value is required.
                updateColumnsAndValuesString = tmpUpdateColumnsAndValuesString.Substring(0, tmpUpdateColumnsAndValuesString.Length - 1);
            }
        }

        /// <summary>
        /// Row holder whose values are already SQL text: each string is placed into the statement
        /// as it is. IDList is stored alongside but not used in building the strings.
        /// </summary>
        private class HistoryHarmonicDataTableColumnsAndValue : HistoryDataTableColumnsAndValue
        {
            private List<string> _StrValues;
            private List<short> _ID;

            public HistoryHarmonicDataTableColumnsAndValue()
            {
                _StrValues = new List<String>();
                _ID = new List<Int16>();
            }

            public List<String> StrValues { get { return _StrValues; } set { _StrValues = value; } }
            public List<Int16> IDList { get { return _ID; } set { _ID = value; } }

            public void GetInsertValuesStringAndUpdateStringForRow(out string insertValuesString,
    out string updateColumnsAndValuesString)
            {
                StringBuilder insertStr = new StringBuilder();
                StringBuilder updateStr = new StringBuilder();

                int countVal = _StrValues.Count;
                for (int i = 0; i < countVal; i++)
                {
                    string strVal = _StrValues[i];
                    // A null entry writes the literal NULL in both the insert and the update, so
                    // the column is set to NULL rather than left unchanged.
                    if(strVal!=null)
                    {
                        insertStr.Append("," + strVal);
                        updateStr.Append(_UpdateColumnNames[i] + " = " + strVal + ",");
                    }
                    else
                    {
                        insertStr.Append(",NULL"); ;
                        updateStr.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                }

                insertValuesString = insertStr.ToString();

                string tmpUpdateColumnsAndValuesString = updateStr.ToString();
                updateColumnsAndValuesString = tmpUpdateColumnsAndValuesString.Substring(0, tmpUpdateColumnsAndValuesString.Length - 1);
            }
        }

        private class HistoryDataTableColumnsAndValues
        {
            private const string _paramName = "p";

            protected StringBuilder _InsertColumnNames;
            protected List<string> _UpdateColumnNames;
            protected string _IndexTableName;

            public HistoryDataTableColumnsAndValues()
            {
                _InsertColumnNames = new StringBuilder();
                _UpdateColumnNames = new List<string>();
            }

            public StringBuilder InsertColumnNames { get { return _InsertColumnNames; } set { _InsertColumnNames = value; } }
            public List<string> UpdateColumnNames { get { return _UpdateColumnNames; } set { _UpdateColumnNames = value; } }

            public int NumOfColumnsInTable { get; set; }

            public string IndexTableName { get { return _IndexTableName; } set { _IndexTableName = value; } }

            public string GetColumnParam(int columnNum)
            {
                return "@" + _paramName + columnNum.ToString();
            }

            public string GetParamName(int columnNum)
            {
                return _paramName + columnNum.ToString();
            }
        }

        private class HistoryRegularDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
            private List<List<float>> _Values;

            public HistoryRegularDataTableColumnsAndValues()
            {
                _Values = new List<List<float>>();
            }

            public List<List<float>> Values { get { return _Values; } set { _Values = value; } }

            /// <summary>
            /// Builds literal fragments for the row at index. Values is indexed by column first,
            /// then row, so every inner list needs more than index items. Values.Count must not
            /// exceed UpdateColumnNames.Count.
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(int index, out string insertValuesString,
                out string updateColumnsAndValuesString)
            {
                StringBuilder insertStr = new StringBuilder();
                StringBuilder updateStr = new StringBuilder();

                int countVal = _Values.Count;
                for (int i = 0; i < countVal; i++)
                {
                    float val = _Values[i][index];
                    
                    // Non-finite readings are written as NULL because SQL Server float columns
                    // cannot hold NaN or infinity.
                    if (float.IsNaN(val) || float.IsInfinity(val))
                    {
                        insertStr.Append(",NULL");
                        updateStr.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                    else
                    {
                        // The invariant culture keeps a dot as the decimal separator. For example,
                        // 1.5f becomes "1.5" even where the current culture would write "1,5",
                        // which the statement would read as two separate items.
                        string valStr = val.ToString(CultureInfo.InvariantCulture);
                        insertStr.Append("," + valStr);
                        updateStr.Append(_UpdateColumnNames[i] + " = " + valStr + ",");
                    }
                }

                insertValuesString = insertStr.ToString();

                string tmpUpdateColumnsAndValuesString = updateStr.ToString();
                updateColumnsAndValuesString = tmpUpdateColumnsAndValuesString.Substring(0, tmpUpdateColumnsAndValuesString.Length - 1);
            }            
        }

        private class HistoryBulkDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
            private DataTable _dataTable;
            private List<List<float>> _Values;
            
            public HistoryBulkDataTableColumnsAndValues()
            {
                _dataTable = new DataTable();
                _Values = new List<List<float>>();
            }

            public DataTable DT { get { return _dataTable; } set { _dataTable = value; } }
            public List<List<float>> Values { get { return _Values; } set { _Values = value; } }

            public void GetUpdateAndInsertStr( 
    out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder insertStr = new StringBuilder();
                StringBuilder updateStr = new StringBuilder();

                int countVal = _Values.Count;
                for (int i = 0; i < countVal; i++)
                {
                    string paramName = GetColumnParam(i);
                    insertStr.Append("," + paramName);
                    updateStr.Append(_UpdateColumnNames[i] + " = " + paramName + ",");
                }

                insertValuesString = insertStr.ToString();

                string tmpUpdateColumnsAndValuesString = updateStr.ToString();
                updateColumnsAndValuesString = tmpUpdateColumnsAndValuesString.Substring(0, tmpUpdateColumnsAndValuesString.Length - 1);
            }
        }

        /// <summary>
        /// Many-row counterpart of the single-row harmonic holder: StrValues are embedded as SQL
        /// text, and null is written as NULL. IDList and DataMatrix are carried alongside and not
        /// used by the string builder.
        /// </summary>
        private class HistoryHarmonicDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
            private List<string> _StrValues;
            private List<List<byte[]>> _DataMatrix;
            private List<List<Int16>> _ID;
            
            public HistoryHarmonicDataTableColumnsAndValues()
            {
                _ID = new List<List<Int16>>();
                _StrValues = new List<String>();
                _DataMatrix = new List<List<byte[]>>();
            }

            public List<String> StrValues { get { return _StrValues; } set { _StrValues = value; } }
            public List<List<Int16>> IDList { get { return _ID; } set { _ID = value; } }
            public List<List<byte[]>> DataMatrix { get { return _DataMatrix; } set { _DataMatrix = value; } }

            public void GetInsertValuesStringAndUpdateStringForRow(
    out string insertValuesString,out string updateColumnsAndValuesString)
            {
                StringBuilder insertStr = new StringBuilder();
                StringBuilder updateStr = new StringBuilder();

                int countVal = _StrValues.Count;
                for (int i = 0; i < countVal; i++)
                {
                    string strVal = _StrValues[i];
                    if (strVal != null)
                    {
                        insertStr.Append("," + strVal);
                        updateStr.Append(_UpdateColumnNames[i] + " = " + strVal + ",");
                    }
                    else 
                    {
                        insertStr.Append(",NULL"); ;
                        updateStr.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                }

                insertValuesString = insertStr.ToString();

                string tmpUpdateColumnsAndValuesString = updateStr.ToString();
                updateColumnsAndValuesString = tmpUpdateColumnsAndValuesString.Substring(0, tmpUpdateColumnsAndValuesString.Length - 1);
            }
        }

        /// <summary>
        /// Same placeholder building as the bulk float holder, but for byte-array columns. The
        /// column count comes from Values, so Values must hold one list per column, in
        /// UpdateColumnNames order.
        /// </summary>
        private class HistoryBulkHarmonicDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
            private DataTable _dataTable;
            private List<List<byte[]>> _Values;

            public HistoryBulkHarmonicDataTableColumnsAndValues()
            {
                _dataTable = new DataTable();
                _Values = new List<List<byte[]>>();
            }

            public DataTable DT { get { return _dataTable; } set { _dataTable = value; } }
            public List<List<byte[]>> Values { get { return _Values; } set { _Values = value; } }

            public void GetUpdateAndInsertStr(
                out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder insertStr = new StringBuilder();
                StringBuilder updateStr = new StringBuilder();

                int countVal = Values.Count;
                for (int i = 0; i < countVal; i++)
                {
                    string paramName = GetColumnParam(i);
                    insertStr.Append("," + paramName);
                    updateStr.Append(_UpdateColumnNames[i] + " = " + paramName + ",");
                }

                insertValuesString = insertStr.ToString();

                string tmpUpdateColumnsAndValuesString = updateStr.ToString();
                updateColumnsAndValuesString = tmpUpdateColumnsAndValuesString.Substring(0, tmpUpdateColumnsAndValuesString.Length - 1);
            }
        }

        #endregion

        #endregion

        #region Configuration History

        /// <summary>
        /// Keeps only the entries of a configuration history whose ID is higher than every entry
        /// kept before them, starting with the first. IDs [3, 5, 4, 7, 7] keep 3, 5 and 7 and set
        /// highestIDValue to 7. The list must not be empty, since item 0 is read without a check.
        /// </summary>
        private List<PQSDAL.ConfigurationAndID> ReturnListWithValidConfiguration(List<PQSDAL.ConfigurationAndID> configurationAndIDList, out int highestIDValue)
        {
            PQSDAL.ConfigurationAndID configAndID = configurationAndIDList[0];
            List<PQSDAL.ConfigurationAndID> validConfigAndIDList = new List<PQSDAL.ConfigurationAndID>();
            validConfigAndIDList.Add(configAndID);

            int currentID = configAndID.ID;

            for (int i = 1; i < configurationAndIDList.Count; i++)
            {
                PQSDAL.ConfigurationAndID item = configurationAndIDList[i];
                // The strict comparison means a repeated ID keeps only its first occurrence, and
                // any entry at or below the current maximum is dropped.
                if (currentID < item.ID)
                {
                    validConfigAndIDList.Add(item);
                    currentID = item.ID;
                }
            }
            highestIDValue = currentID;

            return validConfigAndIDList;
        }

        /// <summary>
        /// Same filtering by rising ID as the overload above, but it returns only each kept entry's
        /// ConfigAndTime and does not report the highest ID.
        /// </summary>
        private List<ConfigurationValueAndTimes<BaseValue>> ReturnListWithValidConfiguration(List<PQSDAL.ConfigurationAndID> configurationAndIDList)
        {
            PQSDAL.ConfigurationAndID configAndID = configurationAndIDList[0];

            List<ConfigurationValueAndTimes<BaseValue>> validConfigAndIDList =
                new List<ConfigurationValueAndTimes<BaseValue>>();
            ConfigurationValueAndTimes<BaseValue> cfg = configAndID.ConfigAndTime;
            validConfigAndIDList.Add(cfg);

            int currentID = configAndID.ID;

            for (int i = 1; i < configurationAndIDList.Count; i++)
            {
                PQSDAL.ConfigurationAndID item = configurationAndIDList[i];
                if (currentID < item.ID)
                {
                    ConfigurationValueAndTimes<BaseValue> cfgT = item.ConfigAndTime;
                    validConfigAndIDList.Add(cfgT);
                    currentID = item.ID;
                }
            }            

            return validConfigAndIDList;
        }

        #endregion
    }
}

/*
 * Holds the PostgreSQL maintenance call that runs VACUUM, plus private holder classes that build
 * SQL text for history-table rows. The single-row holders keep one value per column, and the
 * multi-row holders keep one list per column, indexed by row. Each builder walks the column values
 * in step with UpdateColumnNames and returns two strings. One is an insert fragment where every
 * value has a leading comma, so it must follow at least one earlier value in the statement. The
 * other is an update fragment of "column = value" pairs joined by commas. Callers fill
 * UpdateColumnNames first, with the same column order and at least as many entries as there are
 * value columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FENROBEX.Server.DataBase.DBFramework.Queries;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Runs a plain VACUUM over the whole connected database. It goes through the
        /// without-transaction call because PostgreSQL rejects VACUUM inside a transaction block.
        /// </summary>
        public override void ShrinkLogFile()
        {
            ScriptQuery query = new ScriptQuery("VACUUM;");

            // The using block disposes the data agent even when the statement throws.
            using (DataBase.DBFramework.DataAgents.PostgreSQLDataAgent da = new DataBase.DBFramework.DataAgents.PostgreSQLDataAgent(ConnectionString))
            {
                da.ExecuteNonQueryWithoutTransaction((IWriteQuery)query);
            }
        }
        #region internal class

        /// <summary>
        /// Pairs a column name with a binary value and an integer id. All three are fixed at
        /// construction, and the array is kept by reference, not copied.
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
                get{return _ID;}
            }
        }

        /// <summary>
        /// Pairs a column name with a list of binary values. The list is held by reference, so
        /// later changes the caller makes to it are seen here.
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
        
        /// <summary>
        /// Base holder for one history row: time range, column name lists and table names. The two
        /// constructors set up different state: the table-name constructor leaves both column
        /// collections null, and the parameterless one leaves the table name null.
        /// </summary>
        private class HistoryDataTableColumnsAndValue
        {
            protected long _StartTime;
            protected long _EndTime;
            protected StringBuilder _InsertColumnNames;
            protected List<string> _UpdateColumnNames;
            protected string _IndexTableName;
            protected string _dataTableName;

            public HistoryDataTableColumnsAndValue(string dataTableName)
            {
                _dataTableName = dataTableName;
            }

            public HistoryDataTableColumnsAndValue()
            {
                _InsertColumnNames = new StringBuilder();
                _UpdateColumnNames = new List<string>();
            }

            /// <summary>
            /// Two holders count as equal only when the other object is this type or a subclass and
            /// has the same data-table name, compared ordinally. The other object's table name must
            /// not be null, because Equals is called on it.
            /// </summary>
            public override bool Equals(object obj)
            {
                HistoryDataTableColumnsAndValue input = obj as HistoryDataTableColumnsAndValue;
                if (input == null)
                {
                    return false;
                }
                return input._dataTableName.Equals(this._dataTableName);
            }

            /// <summary>
            /// StartTime and EndTime are only stored here; none of the string builders read them.
            /// </summary>
            public long StartTime
            {
                get
                {
                    return _StartTime;
                }
                set
                {
                    _StartTime = value;
                }
            }

            public long EndTime
            {
                get
                {
                    return _EndTime;
                }
                set
                {
                    _EndTime = value;
                }
            }

            public StringBuilder InsertColumnNames
            {
                get
                {
                    return _InsertColumnNames;
                }
                set
                {
                    _InsertColumnNames = value;
                }
            }

            public List<string> UpdateColumnNames
            {
                get
                {
                    return _UpdateColumnNames;
                }
                set
                {
                    _UpdateColumnNames = value;
                }
            }
            
            public string IndexTableName
            {
                get
                {
                    return _IndexTableName;
                }
                set
                {
                    _IndexTableName = value;
                }
            }

            public string DataTableName
            {
                get
                {
                    return _dataTableName;
                }
                set
                {
                    _dataTableName = value;
                }
            }
        }

        /// <summary>
        /// Single-row holder whose values are floats, one per column, in the same order as
        /// UpdateColumnNames.
        /// </summary>
        private class HistoryRegularDataTableColumnsAndValue : HistoryDataTableColumnsAndValue
        {
      
            private List<float> _Values;

            public HistoryRegularDataTableColumnsAndValue()
            {
                _Values = new List<float>();
            }

            public List<float> Values
            {
                get
                {
                    return _Values;
                }
                set
                {
                    _Values = value;
                }
            }

            /// <summary>
            /// Builds both fragments for the single stored row. For example, Values [1.5, NaN] with
            /// UpdateColumnNames ["a","b"] gives insert ",1.5,NULL" and update "a = 1.5,b = NULL".
            /// At least one value is required: with none, the update text is empty and Substring
            /// with length -1 throws ArgumentOutOfRangeException.
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder _InsertValues = new StringBuilder();
                StringBuilder _UpdateColumnsAndValues = new StringBuilder();
                for (int i = 0, count = _Values.Count; i < count; i++)
                {
                    float f = _Values[i];
                    // NaN and positive or negative infinity are written as SQL NULL, not as number
                    // text.
                    if (float.IsNaN(f) || float.IsInfinity(f))
                    {
                        _InsertValues.Append(",NULL");
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                    else
                    {
                        // Invariant culture keeps '.' as the decimal separator. Under a culture
                        // that uses a comma, 1.5 would render as "1,5" and split into two values
                        // in the comma-separated list.
                        string val = f.ToString(CultureInfo.InvariantCulture);
                        _InsertValues.Append("," + val);
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = " + val + ",");
                    }
                }

                insertValuesString = _InsertValues.ToString();

                string tempStr = _UpdateColumnsAndValues.ToString();
                // Drops the trailing comma that follows the last "column = value" pair.
                updateColumnsAndValuesString = tempStr.Substring(0, tempStr.Length - 1);
            }
        }

        /// <summary>
        /// Single-row holder whose column values are ready-made strings. IDList and ByteArrayValues
        /// are kept alongside but are not read by this class's builder.
        /// </summary>
        private class HistoryHarmonicDataTableColumnsAndValue : HistoryDataTableColumnsAndValue
        {
            private List<string> _StrValues;
            private List<short> _ID;
            private List<byte[]> _ByteArrayValues;

            public HistoryHarmonicDataTableColumnsAndValue()
            {
                _StrValues = new List<string>();
                _ID = new List<short>();
                _ByteArrayValues = new List<byte[]>();
            }

            public List<string> StrValues
            {
                get
                {
                    return _StrValues;
                }
                set
                {
                    _StrValues = value;
                }
            }

            public List<short> IDList
            {
                get
                {
                    return _ID;
                }
                set
                {
                    _ID = value;
                }
            }

            public List<byte[]> ByteArrayValues
            {
                get
                {
                    return _ByteArrayValues;
                }
                set
                {
                    _ByteArrayValues = value;
                }
            }
            
            /// <summary>
            /// Same output shape as the float builder, but each string goes into the SQL verbatim,
            /// so every non-null entry must already be valid SQL literal text. For example,
            /// StrValues ["3", null] with columns ["x","y"] gives ",3,NULL" and "x = 3,y = NULL".
            /// An empty StrValues makes Substring throw, as in the float version.
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder _InsertValues = new StringBuilder();
                StringBuilder _UpdateColumnsAndValues = new StringBuilder();
                for (int i = 0, count = _StrValues.Count; i < count; i++)
                {
                    string val = _StrValues[i];
                    if (val != null)
                    {
                        _InsertValues.Append("," + val);
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = " + val + ",");
                    }
                    else
                    {
                        _InsertValues.Append(",NULL");
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                }

                insertValuesString = _InsertValues.ToString();

                string tempStr = _UpdateColumnsAndValues.ToString();
                // Removes the final comma. This relies on at least one column having been
                // appended.
                updateColumnsAndValuesString = tempStr.Substring(0, tempStr.Length - 1);
            }
        }

      
        /// <summary>
        /// Base holder for many history rows at once. Besides the column name lists, it produces
        /// numbered parameter placeholders so values can be bound instead of written as text.
        /// NumOfColumnsInTable is only stored here.
        /// </summary>
        private class HistoryDataTableColumnsAndValues
        {
            protected StringBuilder _InsertColumnNames;
            protected List<string> _ColumnParams;
            protected List<string> _UpdateColumnNames;
            protected string _IndexTableName;
            /// <summary>
            /// Shared prefix for both parameter helpers, so a placeholder and its parameter name
            /// always match for the same column number.
            /// </summary>
            private const string _paramName = "p";

            public HistoryDataTableColumnsAndValues()
            {
                _InsertColumnNames = new StringBuilder();
                _ColumnParams = new List<string>();
                _UpdateColumnNames = new List<string>();
            }

            public StringBuilder InsertColumnNames
            {
                get
                {
                    return _InsertColumnNames;
                }
                set
                {
                    _InsertColumnNames = value;
                }
            }

            public List<string> UpdateColumnNames
            {
                get
                {
                    return _UpdateColumnNames;
                }
                set
                {
                    _UpdateColumnNames = value;
                }
            }

            public int NumOfColumnsInTable { get; set; }

            public string IndexTableName
            {
                get
                {
                    return _IndexTableName;
                }
                set
                {
                    _IndexTableName = value;
                }
            }
            public string GetColumnParam(int columnNum)
            {
                return "@" + _paramName + columnNum.ToString();
            }
            public string GetParamName(int columnNum)
            {
                return _paramName + columnNum.ToString();
            }
        }

        /// <summary>
        /// Multi-row float holder. Values is indexed as Values[column][row], with the outer order
        /// matching UpdateColumnNames.
        /// </summary>
        private class HistoryRegularDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
     
            private List<List<float>> _Values;

            public HistoryRegularDataTableColumnsAndValues()
            {
                _Values = new List<List<float>>();
            }

            public List<List<float>> Values
            {
                get
                {
                    return _Values;
                }
                set
                {
                    _Values = value;
                }
            }

            /// <summary>
            /// Builds the fragments for the row at index, taking that position from every column
            /// list. Each column list must have more than index entries. For example, Values
            /// [[1,2],[3,4]], index 1 and columns ["a","b"] give ",2,4" and "a = 2,b = 4".
            /// Non-finite floats become NULL, as in the single-row builder.
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(int index, out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder _InsertValues = new StringBuilder();
                StringBuilder _UpdateColumnsAndValues = new StringBuilder();
                for (int i = 0, count = _Values.Count; i < count; i++)
                {
                    float f = _Values[i][index];
                    if (float.IsNaN(f) || float.IsInfinity(f))
                    {
                        _InsertValues.Append(",NULL");
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                    else
                    {
                        // Invariant culture is applied to both fragments, so the insert and update
                        // text always carry the same digits.
                        _InsertValues.Append("," + f.ToString(CultureInfo.InvariantCulture));
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = " + f.ToString(CultureInfo.InvariantCulture) + ",");
                    }
                }

                insertValuesString = _InsertValues.ToString();

                string tempStr = _UpdateColumnsAndValues.ToString();
                updateColumnsAndValuesString = tempStr.Substring(0, tempStr.Length - 1);
            }

            public void GetUpdateAndInsertStr(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder _InsertValues = new StringBuilder();
                StringBuilder _UpdateColumnsAndValues = new StringBuilder();
                for (int i = 0, count = _Values.Count; i < count; i++)
                {
                    string val = GetColumnParam(i);
                    _InsertValues.Append("," + val);
                    _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = " + val + ",");
                }

                insertValuesString = _InsertValues.ToString();

                string tempStr = _UpdateColumnsAndValues.ToString();
                updateColumnsAndValuesString = tempStr.Substring(0, tempStr.Length - 1);
            }
        }

        /// <summary>
        /// Multi-row holder with string values, ids and binary values, each indexed as
        /// [column][row].
        /// </summary>
        private class HistoryHarmonicDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
      
            private List<List<string>> _StrValues;
            private List<List<short>> _ID;
            private List<List<byte[]>> _ByteArrayValues;

            public HistoryHarmonicDataTableColumnsAndValues()
            {
                _ID = new List<List<short>>();
                _StrValues = new List<List<string>>();
                _ByteArrayValues = new List<List<byte[]>>();
            }

            public List<List<string>> StrValues
            {
                get
                {
                    return _StrValues;
                }
                set
                {
                    _StrValues = value;
                }
            }

            public List<List<short>> IDList
            {
                get
                {
                    return _ID;
                }
                set
                {
                    _ID = value;
                }
            }

            public List<List<byte[]>> ByteArrayValues
            {
                get
                {
                    return _ByteArrayValues;
                }
                set
                {
                    _ByteArrayValues = value;
                }
            }

            /// <summary>
            /// Picks the row at index from every string column and inserts each entry verbatim,
            /// with null written as NULL. Every inner list needs more than index entries, and the
            /// outer count must not exceed UpdateColumnNames.
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(int index, out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder _InsertValues = new StringBuilder();
                StringBuilder _UpdateColumnsAndValues = new StringBuilder();
                for (int i = 0, count = _StrValues.Count; i < count; i++)
                {
                    string val = _StrValues[i][index];
                    if (val != null)
                    {
                        _InsertValues.Append("," + val);
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = " + val + ",");
                    }
                    else
                    {
                        _InsertValues.Append(",NULL");
                        _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                }

                insertValuesString = _InsertValues.ToString();

                string tempStr = _UpdateColumnsAndValues.ToString();
                updateColumnsAndValuesString = tempStr.Substring(0, tempStr.Length - 1);
            }

            /// <summary>
            /// Here the number of placeholders follows ByteArrayValues, not StrValues, so
            /// UpdateColumnNames must have at least as many entries as there are byte-array
            /// columns. Parameter names come from GetColumnParam by column position, so the caller
            /// binds column i as GetParamName(i).
            /// </summary>
            public void GetUpdateAndInsertStr(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder _InsertValues = new StringBuilder();
                StringBuilder _UpdateColumnsAndValues = new StringBuilder();
                for (int i = 0, count = ByteArrayValues.Count; i < count; i++)
                {
                    string val = GetColumnParam(i);
                    _InsertValues.Append("," + val);
                    _UpdateColumnsAndValues.Append(_UpdateColumnNames[i] + " = " + val + ",");
                }

                insertValuesString = _InsertValues.ToString();

                string tempStr = _UpdateColumnsAndValues.ToString();
                // Strips the last comma. With no byte-array columns, the length is -1 and
                // Substring throws.
                updateColumnsAndValuesString = tempStr.Substring(0, tempStr.Length - 1);
            }
        }
        #endregion
    }
}

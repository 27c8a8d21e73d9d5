/*
 * Builds the value fragments of SQL INSERT and UPDATE statements for history rows, in one form for
 * regular float readings and one for harmonic readings. Each class offers a row form, which writes
 * the literal values of one row, and a row-independent form, which writes each column's
 * GetColumnParam text instead. Both forms give an insert fragment in which every value is preceded
 * by a comma, and an update fragment of "name = value" pairs joined by commas. Column order
 * follows _UpdateColumnNames, so each value list must line up with it index by index.
 */
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Data.SQLite;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        partial class HistoryRegularDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
            /// <summary>
            /// Reads row index from every column in _Values, where the outer list is the column and
            /// the inner list is the row. For example, columns A and B holding 1.5 and NaN at that
            /// row give the insert fragment ",1.5,NULL" and the update fragment "A = 1.5,B = NULL".
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(int index, out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder insertValuesStringBuilder = new StringBuilder();
                StringBuilder updateColumnsAndValuesStringBuilder = new StringBuilder();
                int valueCount = _Values.Count;

                for (int ii = 0; ii < valueCount; ii++)
                {
                    float valTmp = _Values[ii][index];
                    // NaN and both infinities are written as SQL NULL. Every other reading is
                    // written as its invariant-culture ToString() text.
                    if (float.IsNaN(valTmp) || float.IsInfinity(valTmp))
                    {
                        insertValuesStringBuilder.Append(",NULL");
                        updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[ii] + " = NULL,");
                    }
                    else
                    {
                        insertValuesStringBuilder.Append("," + valTmp.ToString(CultureInfo.InvariantCulture));
                        updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[ii] + " = " + valTmp.ToString(CultureInfo.InvariantCulture) + ",");
                    }
                }
                insertValuesString = insertValuesStringBuilder.ToString();
                string tmpStr = updateColumnsAndValuesStringBuilder.ToString();
                // Drops the comma left after the last pair. At least one column is required,
                // because an empty builder would make Substring take length -1 and throw.
                updateColumnsAndValuesString = tmpStr.Substring(0, tmpStr.Length - 1);
            }

            /// <summary>
            /// Reads no row values. The text GetColumnParam returns for each column index goes into
            /// both fragments, so the result is the same whatever row is being written.
            /// </summary>
            public void GetUpdateAndInsertStr(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder insertValuesStringBuilder = new StringBuilder();
                StringBuilder updateColumnsAndValuesStringBuilder = new StringBuilder();
                int valueCount = _Values.Count;
                for (int ii = 0; ii < valueCount; ii++)
                {
                    string tmp = GetColumnParam(ii);
                    insertValuesStringBuilder.Append("," + tmp);
                    updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[ii] + " = " + tmp + ",");
                }
                insertValuesString = insertValuesStringBuilder.ToString();
                string temStr = updateColumnsAndValuesStringBuilder.ToString();
                updateColumnsAndValuesString = temStr.Substring(0, temStr.Length - 1);
            }
        }
        /// <summary>
        /// The harmonic form, whose row values are already-formatted strings rather than floats.
        /// </summary>
        class HistoryHarmonicDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {

            /// <summary>
            /// Starts all three lists empty so they can be filled without null checks, though the
            /// setters may later replace them.
            /// </summary>
            public HistoryHarmonicDataTableColumnsAndValues()
            {
                _ID = new List<List<short>>();
                _StrValues = new List<List<string>>();
                _ByteArrayValues = new List<List<byte[]>>();
            }
            /// <summary>
            /// The outer index is the column and the inner index is the row, as read by the row
            /// method below. A null entry is written as SQL NULL.
            /// </summary>
            List<List<string>> _StrValues;
            List<List<short>> _ID;
            List<List<byte[]>> _ByteArrayValues;

            public List<List<string>> StrValues { get => _StrValues; set => _StrValues = value; }
            public List<List<short>> IDList { get => _ID; set => _ID = value; }
            public List<List<byte[]>> ByteArrayValues { get => _ByteArrayValues; set => _ByteArrayValues = value; }

            public void GetInsertValuesStringAndUpdateStringForRow(int index, out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder insertValuesStringBuilder = new StringBuilder();
                StringBuilder updateColumnsAndValuesStringBuilder = new StringBuilder();
                // The column count comes from _StrValues, so _UpdateColumnNames needs at least
                // that many names.
                int valueCount = _StrValues.Count;
                for (int ii = 0; ii < (valueCount); ii++)
                {
                    string valTmp = _StrValues[ii][index];
                    if (valTmp != null)
                    {
                        // The stored text is spliced in exactly as it is, with no quoting or
                        // formatting, so each entry must already be literal SQL text.
                        insertValuesStringBuilder.Append("," + valTmp);
                        updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[ii] + " = " + valTmp + ",");
                    }
                    else
                    {
                        insertValuesStringBuilder.Append(",NULL");
                        updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[ii] + " = NULL,");
                    }
                }
                insertValuesString = insertValuesStringBuilder.ToString();
                string temStr = updateColumnsAndValuesStringBuilder.ToString();
                updateColumnsAndValuesString = temStr.Substring(0, temStr.Length - 1);
            }

            public void GetUpdateAndInsertStr(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder insertValuesStringBuilder = new StringBuilder();
                StringBuilder updateColumnsAndValuesStringBuilder = new StringBuilder();
                // Here the count comes from _ByteArrayValues rather than _StrValues, so the
                // byte-array lists set how many columns are written. The trailing-comma trim below
                // again needs at least one column.
                int valueCount = _ByteArrayValues.Count;
                for (int ii = 0; ii < valueCount; ii++)
                {
                    string tmp = GetColumnParam(ii);
                    insertValuesStringBuilder.Append("," + tmp);
                    updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[ii] + " = " + tmp + ",");
                }
                insertValuesString = insertValuesStringBuilder.ToString();
                string temStr = updateColumnsAndValuesStringBuilder.ToString();
                updateColumnsAndValuesString = temStr.Substring(0, temStr.Length - 1);
            }
        }
    }
}

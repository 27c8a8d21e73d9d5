/*
 * Holds one row as a timestamp string plus a list of column strings.
 */
using System.Collections.Generic;

namespace FENROBEX.Client.Investigation.Behaviors
{
    public class RowData
    {
        public string TimeStamp;
        /// <summary>
        /// Both members start empty rather than null, though the list setter can still replace
        /// them.
        /// </summary>
        public RowData()
        {
            TimeStamp = string.Empty;
            ColumnsProperties = new List<string>();
        }
        public List<string> ColumnsProperties { get; set; }
    }
}

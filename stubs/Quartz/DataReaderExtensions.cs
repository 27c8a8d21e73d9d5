// Stand-in for Quartz.NET 2.x (see AdoJobStore.cs): the reader helpers of its ADO job store, which read
// the QRTZ_ columns by name. The FENROBEX server DALs (FENROBEX.Server) read their job store rows with them.
using System;
using System.Data;
using System.Globalization;

namespace Quartz.Util
{
    public static class DataReaderExtensions
    {
        /// <summary>The column's text; a database null gives null.</summary>
        public static string GetString(this IDataReader reader, string columnName)
        {
            object value = reader[columnName];
            return value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int GetInt32(this IDataReader reader, string columnName)
        {
            return Convert.ToInt32(reader[columnName], CultureInfo.InvariantCulture);
        }

        public static decimal GetDecimal(this IDataReader reader, string columnName)
        {
            return Convert.ToDecimal(reader[columnName], CultureInfo.InvariantCulture);
        }
    }
}

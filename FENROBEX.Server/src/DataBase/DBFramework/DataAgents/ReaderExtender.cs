/*
 * Extension methods read one column of the reader's current row, by ordinal or by name, and pass
 * the raw object to TypeConverter.Convert to get type T.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace FENROBEX.Server.DataBase.DBFramework.DataAgents
{
    public static class ReaderExtender
    {
        public static T GetValue<T>(this DbDataReader prmReader, int prmIndex)
        {
            object obj = prmReader[prmIndex];
            return TypeConverter.Convert<T>(obj);
        }

        public static T GetValue<T>(this DbDataReader prmReader, string prmFieldName)
        {
            // The name is resolved by the reader's string indexer, so an unknown column name fails
            // there, before any conversion.
            object obj = prmReader[prmFieldName];
            return TypeConverter.Convert<T>(obj);
        }
    }    
}

/*
 * Changes how much a SQL Server database's data file or log file grows each time it fills, in
 * whole megabytes. Each public method gets a data agent from NewDataAgent and builds a T-SQL batch
 * that looks up the file name in sys.database_files. The batch then runs an ALTER DATABASE
 * statement through sp_executesql. The agent is disposed when the method returns.
 */
using System;
using System.Text;
using FENROBEX.DBFramework.Queries;

namespace FENROBEX.DBFramework
{
    /// <summary>
    /// Data file and log file utilities
    /// </summary>
    public static class DatabaseFileTools
    {
        /// <summary>
        /// Only SqlServer yields an agent; every other source type throws NotImplementedException
        /// before any connection is made.
        /// </summary>
        private static DataAgent NewDataAgent(string ConnectionString, DataSourceType DataSourceType)
        {
            switch (DataSourceType)
            {
                case DataSourceType.SqlServer:
                    return new SqlDataAgent(ConnectionString);
                case DataSourceType.Oracle:
                    throw new NotImplementedException("Oracle currently not supported.");
                case DataSourceType.VistaDB:
                    throw new NotImplementedException("VistaDB currently not supported.");
                default:
                    throw new NotImplementedException("Datasource currently not supported.");
            }
        }

        public static void ChangeDataFileGrowth(int FileGrowth_mb, string ConnectionString, DataSourceType DataSourceType)
        {
            using (DataAgent dataAgent = NewDataAgent(ConnectionString, DataSourceType))
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("DECLARE @DataFileName NVARCHAR(255);");
                // Type 0 is the row data file; if the database has several, the assignment leaves
                // one of their names in the variable.
                sbQuery.Append("SELECT @DataFileName = [name] FROM sys.database_files WHERE [type] = 0;");
                sbQuery.Append("DECLARE @Query NVARCHAR(500);");
                // ALTER DATABASE takes no variables for names or sizes, so the statement is
                // assembled as text with bracket-quoted names; 64 becomes FILEGROWTH=64mb.
                sbQuery.Append("SET @Query = 'ALTER DATABASE ' + QUOTENAME(DB_NAME()) + ' MODIFY FILE (NAME = ' + QUOTENAME(@DataFileName) + ', FILEGROWTH=' + CAST(@FileGrowth_mb AS NVARCHAR(10)) + 'mb)';");
                sbQuery.Append("EXEC sp_executesql @Query");

                ScriptQuery query = new ScriptQuery(sbQuery.ToString());
                // The name matches @FileGrowth_mb in the batch, which reads the value as a
                // parameter.
                query.AddParameter("FileGrowth_mb", FileGrowth_mb);
                dataAgent.ExecuteNonQuery(query);
            }
        }

        public static void ChangeLogFileGrowth(int FileGrowth_mb, string ConnectionString, DataSourceType DataSourceType)
        {
            using (DataAgent dataAgent = NewDataAgent(ConnectionString, DataSourceType))
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("DECLARE @DataFileName NVARCHAR(255);");
                // Type 1 is the log file; the rest of the batch matches ChangeDataFileGrowth.
                sbQuery.Append("SELECT @DataFileName = [name] FROM sys.database_files WHERE [type] = 1;");
                sbQuery.Append("DECLARE @Query NVARCHAR(500);");
                sbQuery.Append("SET @Query = 'ALTER DATABASE ' + QUOTENAME(DB_NAME()) + ' MODIFY FILE (NAME = ' + QUOTENAME(@DataFileName) + ', FILEGROWTH=' + CAST(@FileGrowth_mb AS NVARCHAR(10)) + 'mb)';");
                sbQuery.Append("EXEC sp_executesql @Query");

                ScriptQuery query = new ScriptQuery(sbQuery.ToString());
                query.AddParameter("FileGrowth_mb", FileGrowth_mb);
                dataAgent.ExecuteNonQuery(query);
            }
        }
    }
}

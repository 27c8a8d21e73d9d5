/*
 * Changes the autogrowth increment of the current database's data file or log file. Each public
 * method asks NewDataAgent for an agent built from the connection string and sends one T-SQL
 * batch. The batch finds the file's logical name in sys.database_files, then builds and runs an
 * ALTER DATABASE ... MODIFY FILE statement through sp_executesql. The agent is disposed at the end
 * of the using block. Only SQL Server gets an agent; any other type throws before anything is
 * sent.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Text;

namespace FENROBEX.Server.DataBase.DBFramework
{
    public static class DatabaseFileTools
    {

        /// <summary>
        /// Oracle and any value not listed in the switch both end in NotImplementedException, so
        /// the public methods only ever run against SQL Server.
        /// </summary>
        private static DataAgent NewDataAgent(string ConnectionString, DataBaseType DataSourceType)
        {
            switch (DataSourceType)
            {
                case DataBaseType.SQL_SERVER:
                    return new SqlDataAgent(ConnectionString);
                case DataBaseType.Oracle:
                    throw new NotImplementedException("Oracle currently not supported.");
            }
            throw new NotImplementedException("Datasource currently not supported.");

        }

        public static void ChangeDataFileGrowth(int FileGrowth_mb, string ConnectionString, DataBaseType DataSourceType)
        {

            using (DataAgent client = NewDataAgent(ConnectionString, DataSourceType))
            {
               
                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.Append("DECLARE @DataFileName NVARCHAR(255);");
                // [type] = 0 picks rows data files. If there are several, the variable keeps the
                // name from whichever row the SELECT assigns last, so only that one file is
                // changed.
                stringBuilder.Append("SELECT @DataFileName = [name] FROM sys.database_files WHERE [type] = 0;");
                stringBuilder.Append("DECLARE @Query NVARCHAR(500);");
                // The file name and the database name are joined into the statement text. Only the
                // growth value arrives as a parameter, cast to text. Example: 256 gives
                // FILEGROWTH=256mb.
                stringBuilder.Append("SET @Query = 'ALTER DATABASE ' + DB_NAME() + ' MODIFY FILE (NAME = ' + @DataFileName + ', FILEGROWTH=' + CAST(@FileGrowth_mb AS NVARCHAR(10)) + 'mb)';");
                stringBuilder.Append("EXEC sp_executesql @Query");

                ScriptQuery query = new ScriptQuery(stringBuilder.ToString());
                // The name must keep matching the @FileGrowth_mb reference in the script text
                // above, or the batch fails with an undeclared variable.
                query.AddParameter("FileGrowth_mb", FileGrowth_mb);
                client.ExecuteNonQuery(query);

            }

        }

        /// <summary>
        /// Same batch and flow as ChangeDataFileGrowth; only the sys.database_files filter differs.
        /// </summary>
        public static void ChangeLogFileGrowth(int FileGrowth_mb, string ConnectionString, DataBaseType DataSourceType)
        {

            using (DataAgent client = NewDataAgent(ConnectionString, DataSourceType))
            {

                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.Append("DECLARE @DataFileName NVARCHAR(255);");
                // [type] = 1 selects the transaction log file. The variable still carries the name
                // @DataFileName, but here it holds the log file's name.
                stringBuilder.Append("SELECT @DataFileName = [name] FROM sys.database_files WHERE [type] = 1;");
                stringBuilder.Append("DECLARE @Query NVARCHAR(500);");
                stringBuilder.Append("SET @Query = 'ALTER DATABASE ' + DB_NAME() + ' MODIFY FILE (NAME = ' + @DataFileName + ', FILEGROWTH=' + CAST(@FileGrowth_mb AS NVARCHAR(10)) + 'mb)';");
                stringBuilder.Append("EXEC sp_executesql @Query");

                ScriptQuery query = new ScriptQuery(stringBuilder.ToString());
                query.AddParameter("FileGrowth_mb", FileGrowth_mb);
                client.ExecuteNonQuery(query);

            }

        }
    }
}

/*
 * Writes log entries to a SQL Server table through Serilog's MSSqlServer sink. The constructor
 * builds a dedicated logger whose table is created if absent, drops several standard columns and
 * adds one column per entry field. WriteToLog writes through that stored logger and binds twelve
 * template values to the named columns; entries other than LogEntryInfo get empty strings for the
 * fields only that type carries.
 */
using Serilog.Sinks.MSSqlServer;
using System.Collections.ObjectModel;
using System.Data;
using Schema = Serilog.Sinks.MSSqlServer.StandardColumn;
using static Serilog.LoggerConfigurationMSSqlServerExtensions;
using System;
using Serilog;
using FENROBEX.Logging.LogEntry;
using Logging.Core;
using Flogging.Core;
using Serilog.Events;

namespace FENROBEX.Logging.SinksLoggers
{
    class MSSQLLogger : ISinkLogger
    {
        private readonly ILogger _sqlLogger;

        public MSSQLLogger(ILogger logger, string connString, string tableName)
        {
            // The passed logger is replaced by a new one that writes only to the SQL sink.
            logger = new LoggerConfiguration()
              .WriteTo.MSSqlServer(
                  connectionString: connString,
                  sinkOptions: new MSSqlServerSinkOptions
                  {
                      TableName = tableName,
                      AutoCreateSqlTable = true
                  },
                  columnOptions: GetSqlColumnOptions())
              .CreateLogger();
            _sqlLogger = logger;
        }

        public void WriteToLog(ILogger logger, LogEntryBase infoToLog, LogEventLevel logEventLevel)
        {
            // The parameter is replaced by the stored SQL logger, so whatever the caller passes
            // has no effect.
            logger = _sqlLogger;
            if (infoToLog is LogEntryInfo myInfo)
            {
                // Each template hole binds by position to the value list and becomes a property
                // that fills the added column of the same name. For example, {Product} fills the
                // Product column.
                logger.Write(logEventLevel, "{Timestamp}{Message}{Layer}{Location}{Product}{ElapsedMilliseconds}{Exception}{Hostname}{UserId}{UserName}{CorrelationId}{AdditionalInfo}",
                    myInfo.Timestamp, myInfo.Message, myInfo.Layer, myInfo.Location, myInfo.Product, myInfo.ElapsedMilliseconds, myInfo.Exception?.ToBetterString(), myInfo.Hostname, myInfo.UserId, myInfo.UserName, myInfo.CorrelationId, myInfo.AdditionalInfo);
            }
            else
            {
                // Fields absent from LogEntryBase are passed as empty strings, so the template
                // still receives twelve values in the same order.
                logger.Write(logEventLevel, "{Timestamp}{Message}{Layer}{Location}{Product}{ElapsedMilliseconds}{Exception}{Hostname}{UserId}{UserName}{CorrelationId}{AdditionalInfo}",
                    infoToLog.Timestamp, infoToLog.Message, "", "", "", infoToLog.ElapsedMilliseconds, infoToLog.Exception?.ToBetterString(), "", "", "", "", infoToLog.AdditionalInfo);
            }
        }

        private ColumnOptions GetSqlColumnOptions()
        {
            ColumnOptions columnOptions = new ColumnOptions();
            // Removing these standard columns drops the sink's own message, level and timestamp
            // columns; the added columns carry that data instead.
            columnOptions.Store.Remove(Schema.Properties);
            columnOptions.Store.Remove(Schema.MessageTemplate);
            columnOptions.Store.Remove(Schema.Message);
            columnOptions.Store.Remove(Schema.Exception);
            columnOptions.Store.Remove(Schema.TimeStamp);
            columnOptions.Store.Remove(Schema.Level);

            // Column names come from nameof on LogEntryInfo members, so they must match the
            // template hole names in WriteToLog for values to land.
            columnOptions.AdditionalColumns = new Collection<SqlColumn>
            {
                new SqlColumn(nameof(LogEntryInfo.Timestamp), SqlDbType.DateTime, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.Product), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.Layer), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.Message), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.Hostname), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.UserId), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.UserName), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.Exception), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.ElapsedMilliseconds), SqlDbType.Int, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.CorrelationId), SqlDbType.NVarChar, allowNull: true),
                new SqlColumn(nameof(LogEntryInfo.AdditionalInfo), SqlDbType.NVarChar, allowNull: true),
            };

            return columnOptions;
        }
    }
}

-- Details of a log entry; InsertLogEventRecord writes the columns without naming them, in this order.
CREATE TABLE Log_Data (
    ID BIGINT PRIMARY KEY,
    TraceData TEXT,
    SystemInfo TEXT,
    ExceptionType TEXT,
    ExceptionData TEXT
);
GO

-- Where each stored parameter's values are: its data table and column, and the History_Index_N table of their times;
-- CreateAndAlterHistoricalTables writes the columns without naming them, in this order.
CREATE TABLE Historicaly_DataMapping (
    ParameterName TEXT,
    TableName TEXT,
    ColumnName TEXT,
    Index_ID INTEGER
);
GO

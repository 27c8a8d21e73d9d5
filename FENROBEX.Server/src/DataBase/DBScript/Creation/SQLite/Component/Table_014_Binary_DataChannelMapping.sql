-- The Binary_Data_N table and column of each channel's binary data; the DAL writes the columns without naming them, in
-- this order.
CREATE TABLE Binary_DataChannelMapping (
    Channel INTEGER,
    TableName TEXT,
    ColumnName TEXT
);
GO

-- The History_Index_N table of each sync interval (its name, e.g. IS1MIN, read back as text); CreateAndAlterHistoricalTables
-- writes the columns without naming them, in this order.
CREATE TABLE IndexMappingTable (
    TimeInSeconds TEXT,
    Index_ID INTEGER
);
GO

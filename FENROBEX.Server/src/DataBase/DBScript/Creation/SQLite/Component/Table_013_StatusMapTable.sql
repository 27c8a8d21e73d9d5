-- The item table of each status parameter and its TableType (the enum's name); InsertStatusItemIntoMapTable relies on
-- the key in its INSERT OR IGNORE.
CREATE TABLE StatusMapTable (
    ParameterName TEXT PRIMARY KEY,
    TableType TEXT,
    TableName TEXT
);
GO

-- The item table of each status parameter and its TableType (the enum's name); InsertStatusItemIntoMapTable relies on
-- the key in its ON CONFLICT (ParameterName) DO NOTHING.
CREATE TABLE StatusMapTable (
    ParameterName TEXT PRIMARY KEY,
    TableType TEXT,
    TableName TEXT
);
GO

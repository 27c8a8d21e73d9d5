-- Configuration history: each write invalidates the newer rows of the same name and type and adds a
-- valid row; the newest valid row is the value (FENROBEXServerDAL, SQLiteDataAgent's STD_DB_VERSION);
-- GetAllConfiguration takes the last row written per name and type by InsertIndex.
CREATE TABLE Conf_Configurations (
    InsertIndex INTEGER PRIMARY KEY AUTOINCREMENT,
    ConfName TEXT NOT NULL,
    ConfType TEXT NOT NULL,
    ConfValue TEXT,
    TimeStamp INTEGER NOT NULL,
    IsValid INTEGER NOT NULL DEFAULT 1
);
CREATE INDEX IX_Conf_Configurations_Name ON Conf_Configurations (ConfName, ConfType, TimeStamp);
GO

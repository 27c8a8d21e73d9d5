-- Log entries; their optional details go to Log_Data under the same ID (last_insert_rowid()).
CREATE TABLE Log_Record (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    LevelType INTEGER NOT NULL,
    Message TEXT,
    KeyWordTag INTEGER,
    Owner TEXT,
    LogTime INTEGER NOT NULL
);
CREATE INDEX IX_Log_Record_LogTime ON Log_Record (LogTime);
GO

-- The component's log entries (time in ticks); their optional details go to Log_Data under the same ID
-- (last_insert_rowid()).
CREATE TABLE Log_Record (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    LevelType INTEGER,
    Message TEXT,
    KeyWordTag INTEGER,
    Owner TEXT,
    LogTime INTEGER
);
GO

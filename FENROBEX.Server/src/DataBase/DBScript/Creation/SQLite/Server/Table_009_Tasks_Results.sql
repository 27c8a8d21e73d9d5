-- One row per task run; InsertTaskResult reads the new ResultID through last_insert_rowid().
CREATE TABLE Tasks_Results (
    ResultID INTEGER PRIMARY KEY AUTOINCREMENT,
    TaskID TEXT NOT NULL,
    Result TEXT,
    Components_Conf TEXT,
    TaskStartTime INTEGER,
    TaskEndTime INTEGER,
    ResultMessage TEXT,
    AdditionalData TEXT
);
CREATE INDEX IX_Tasks_Results_TaskID ON Tasks_Results (TaskID);
GO

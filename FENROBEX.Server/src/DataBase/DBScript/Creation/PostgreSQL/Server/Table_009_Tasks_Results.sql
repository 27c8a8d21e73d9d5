-- One row per task run; InsertTaskResult reads the new ResultID through lastval().
CREATE TABLE Tasks_Results (
    ResultID BIGSERIAL PRIMARY KEY,
    TaskID TEXT NOT NULL,
    Result TEXT,
    Components_Conf TEXT,
    TaskStartTime BIGINT,
    TaskEndTime BIGINT,
    ResultMessage TEXT,
    AdditionalData TEXT
);
CREATE INDEX IX_Tasks_Results_TaskID ON Tasks_Results (TaskID);
GO
